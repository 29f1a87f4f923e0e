/*
 * Drives the player each frame through MyUpdate, which isn't a Unity message and runs only when
 * other code calls it. While the mouse is held it fires balls from BallPool or PaintBallPool,
 * spaced by TIME_INTERVAL_BETWEEN_TWO_BALL. Between stages it moves the player with the camera
 * following. moveForward and moveVeryForward only set targets and speeds and raise
 * isMovingOverCyclinder, and MyUpdate advances the move until both targets are reached. Settings
 * toggles choose between the character models, which are this transform's children, and the plain
 * colored ball.
 */
using DG.Tweening;
using UnityEngine;

public class Player : MonoBehaviour
{
	public GameObject ballPrefab;
	/// <summary>
	/// Seconds accumulated by MyUpdate, starting at -0.2; reset to 0 at the first ball of each
	/// press so ball timing is measured from there.
	/// </summary>
	float _time;
	float _lastShootTime;
	public Transform cameraContainer;
	public static Player instance;
	/// <summary>
	/// Z that the recoil tween returns to; updated on landing and in setPositionToBase.
	/// </summary>
	float playerLastZ;
	[HideInInspector]
	public bool isMovingOverCyclinder;
	/// <summary>
	/// Targets and per-second speeds for the move run by MyUpdate; set by moveForward and
	/// moveVeryForward.
	/// </summary>
	float zTargetPosition;
	float yTargetPosition;
	float yMovingSpeed=5;
	float zMovingSpeed=10;
	/// <summary>
	/// True only for the moveVeryForward flight: the camera stops following, and landing ends the
	/// level instead of fanning.
	/// </summary>
	bool showLevelCompleted;
	[HideInInspector]
	public Vector3 basePositionOfPlayer;
	public ParticleSystem particleSystem;
	[HideInInspector]
	public int remainingBallCount;
	public GameObject coloredBallGo;
	public Material coloredBallMaterial;
	[HideInInspector]
	public float TIME_INTERVAL_BETWEEN_TWO_BALL=0.1f;
	public float shootingTime=0.08f;
	[HideInInspector]
	public int bonusLastHitIndex=-1;
	[HideInInspector]
	public GameObject lastHitBonusGameObject;
	bool isGoldenBallFired;
	/// <summary>
	/// Time at which the next ball is due, in _time units; 0 means no ball has been fired in the
	/// current press.
	/// </summary>
	float lastPerfectShootTime;
	/// <summary>
	/// Countdown to the next allowed ball, decremented in MyUpdate once the gates pass.
	/// </summary>
	float remainingTimeForShoot=0.1f;
	/// <summary>
	/// Makes the fire animation and the recoil loop start only on the first ball of a press.
	/// </summary>
	bool isFirstTimeShoot=true;
	public bool isPressing;
	
	/// <summary>
	/// Set in Awake so other objects can use Player.instance from their Start.
	/// </summary>
	private void Awake() {
		instance=this;
	}
	private void Start() {
		basePositionOfPlayer=transform.position;
		_time = -0.2f;
		_lastShootTime=0f;
		playerLastZ=transform.position.z;
		isGoldenBallFired=false;
		Debug.Log("TIME_INTERVAL_BETWEEN_TWO_BALL : "+TIME_INTERVAL_BETWEEN_TWO_BALL);
	}

	/// <summary>
	/// Restores the stage's ball allowance and chooses what is shown. If the character display is
	/// off, or the ball-instead-of-character toggle is on, every child model is hidden, and the
	/// colored ball is shown only for the toggle case. Otherwise MarketManager reloads the chosen
	/// character. Without a SettingsManager this choice is skipped.
	/// </summary>
	public void resetData(){
		remainingBallCount=SpecialModeManager.instance.getCurrentStageStartBallCount();
		SpecialModeManager.instance.updateRemainingBallCount(remainingBallCount);
		playIdleAnim();
		isFirstTimeShoot=true;
		isPressing=false;
		
		
		if(SettingsManager.instance!=null){
			if(!SettingsManager.instance.toggleForDisplayChar.isOn || SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
				coloredBallGo.SetActive(false);
				foreach(Transform item in transform){
					item.gameObject.SetActive(false);
				}
				
				if(SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
					coloredBallGo.SetActive(true);
				}
			}
			else{
				coloredBallGo.SetActive(false);
				MarketManager.instance.reLoadLastSelectedChar();
			}
		}
		
		updatePlayerBallColor(false);
	}

	/// <summary>
	/// Acts only when the ball-instead-of-character toggle is on. In bonus mode the colored ball
	/// stays hidden; otherwise it is hidden now and reshown 0.08 s later with the current ball
	/// color.
	/// </summary>
	private void updatePlayerBallColor(bool showDelayly){
		if(SettingsManager.instance!=null){
			if(SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
				if(GameManager.instance.isInBonusMode()){
					coloredBallGo.SetActive(false);
					return;
				}
				else{
					coloredBallGo.SetActive(false);
					
					Invoke("activateColoredBall",0.08f);
				}
				
			}
		}
	}

	private void activateColoredBall () {
		// The material is recolored even during a stage move, but the ball is shown only when no
		// move is running.
		if(!isMovingOverCyclinder){
			coloredBallGo.SetActive(true);
		}
		coloredBallMaterial.color=GameManager.instance.getBallColor();
	}

	public void doShootingAnimation(){
		if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn)
			return;

		// Recoil loop: moves back 0.09 over one ball interval, springs back over 0.05 s, and calls
		// itself again while shooting continues, the state is INGAME, no move is running and the
		// settings canvas is closed.
		transform.DOMoveZ(playerLastZ-0.09f,TIME_INTERVAL_BETWEEN_TWO_BALL).OnComplete(()=>{
			transform.DOMoveZ(playerLastZ,0.05f);
			if(PerfectManager.instance.isShooting||PerfectManager.instance.mustDoShootingAnimationInPerfectMode()){
				if(GameManager.instance.gameState==GameState.INGAME && !isMovingOverCyclinder)
					if(!SettingsManager.instance || !SettingsManager.instance.settingsCanvas.gameObject.activeInHierarchy)
					doShootingAnimation();
			}

		}
		);
	}


	public void playIdleAnim(){
		if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn)
			return;

		// Child index must equal lastSelectedCharacterID, and that child must carry
		// CharacterOption.
		transform.GetChild(MarketManager.instance.lastSelectedCharacterID).GetComponent<CharacterOption>().PlayIdleAnim();
	}

	public void playFireAnim(){
		if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn)
			return;

		transform.GetChild(MarketManager.instance.lastSelectedCharacterID).GetComponent<CharacterOption>().PlayFireAnim();
	}

	public void playFlyAnim(){
		if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn)
			return;
		
		transform.GetChild(MarketManager.instance.lastSelectedCharacterID).GetComponent<CharacterOption>().PlayFlyAnim();
	}

	public void setPositionToBase () {
		transform.position=basePositionOfPlayer;
		playerLastZ=transform.position.z;
		followCamera();
	}

	public void MyUpdate()
	{
		_time += Time.deltaTime;

		// Release resets burst timing before any early return below, so a release during a pause
		// still starts the next press fresh.
		if(Input.GetMouseButtonUp(0)){
			lastPerfectShootTime=0;
			isGoldenBallFired=false;
		}


		

		// Climbs by the speeds per second and lands only when both y and z reach their targets.
		// After moveForward (y speed 0, y target equal to the current y) only z matters: for
		// example, 5 units of spacing at 10 units/s take 0.5 s.
		if(isMovingOverCyclinder){
			transform.position+=new Vector3(0,Time.deltaTime*yMovingSpeed,Time.deltaTime*zMovingSpeed);
			if(!showLevelCompleted)
			followCamera();
			if(transform.position.y>=yTargetPosition)
				if(transform.position.z>=zTargetPosition){
					isMovingOverCyclinder=false;
					playIdleAnim();
					PerfectManager.instance.updatePerfectRoadPosition();
					if(!showLevelCompleted){
						if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
							coloredBallGo.SetActive(true);
						}
						GameManager.instance.doFanning();
						// The recoil tween now returns to the new stage's z.
						playerLastZ=transform.position.z;
						return;
					}
					else{
						setPositionToBase();
						followCamera();
						if(GameManager.instance.gameMode==GameMode.SPECIAL_MODE){
							SpecialModeManager.instance.specialModeCompleted();
						}
						else if(GameManager.instance.isInBonusMode()){
							UiManager.instance.showBonusLevelCompleted();
						}
						else{
							GameManager.instance.showLevelCompleted();
						}
					}
				}
			// Input is ignored for the whole move.
			isPressing=false;
			return;
		}

		
		
		// Outside INGAME, with settings or any UI panel open, or when the perfect mode blocks
		// shooting, burst timing resets so the next ball starts a new sequence.
		if(GameManager.instance.gameState!=GameState.INGAME ||(SettingsManager.instance!=null && SettingsManager.instance.settingsCanvas.gameObject.activeInHierarchy) || UiManager.instance.isAnyPanelActive() || !PerfectManager.instance.canPlayerShoot()){
			lastPerfectShootTime=0;
			return;
		}

		if(GameManager.instance.gameMode==GameMode.SPECIAL_MODE){
			// With a ball limit and no balls left, input is ignored except a release, which still
			// falls through to reset the press state.
			if(SpecialModeManager.instance.isThereABallLimit() && remainingBallCount==0 && !Input.GetMouseButtonUp(0))
				return;
		}
		if(GameManager.instance.gameMode==GameMode.SPECIAL_MODE)
		if(SpecialModeManager.instance.isAnyUIOpen()){
			return;
		}

		// Keeps counting down while idle, so the first ball of a later press fires at once.
		remainingTimeForShoot-=Time.deltaTime;
		if(Input.GetMouseButton(0)||Input.GetMouseButtonDown(0))
		{
			isPressing = true;

			Vector2 mousePos=Input.mousePosition;
			// Presses in the top 20% of the screen never fire balls.
			if(mousePos.y<Screen.height*0.8f){
				RectTransform rect = PerfectManager.instance.nearMissButton.transform.GetComponent<RectTransform>();
				Vector3 localMousePosition = rect.InverseTransformPoint(Input.mousePosition);
				// A press on the clickable near-miss button ends the shot exactly as a release
				// does and fires nothing.
				if (rect.rect.Contains(localMousePosition) && PerfectManager.instance.isPerfectButtonClickable()) {
					isPressing=false;
					isGoldenBallFired=false;
					PerfectManager.instance.ShootFinished();
					playIdleAnim();
					isFirstTimeShoot=true;
					lastHitBonusGameObject=null;
					lastPerfectShootTime=0;
					return;
				}
				
				if(isPressing && !isGoldenBallFired && remainingTimeForShoot<=0){


					float exactPos=0;

					var timeBetweenShoot = 0f;
				
					// Trace: the first ball sets _time to 0 and exactPos to 0, and the due time
					// becomes 0.1. If the next eligible frame has _time 0.12, the lateness is
					// 0.02, the ball is placed 0.3 further along z, the due time becomes 0.2 and
					// the countdown is set to 0.08.
					if (lastPerfectShootTime <= 0)
					{
						_time = 0f; 
						exactPos = 0;
						lastPerfectShootTime=_time;
					}
					else
					{
						timeBetweenShoot = _time- lastPerfectShootTime;
						exactPos = timeBetweenShoot * 15f;
					}
					
					lastPerfectShootTime+=TIME_INTERVAL_BETWEEN_TWO_BALL;


					Ball ball;
					// PaintMode takes balls from PaintBallPool and applies their skin; otherwise
					// BallPool is used.
					if(GameManager.PaintMode){
						ball=PaintBallPool.instance.getABall();
						ball.setBallSkin();
					}
					else{
						ball=BallPool.instance.getABall();
					}
					// Spawns at x 0, just below the player, 0.25 ahead of the stage's shooting
					// spot plus the lateness offset; in ball mode it starts at the colored ball
					// instead.
					ball.transform.position=new Vector3(0,transform.position.y-0.1f,getPlayerExactPos()+0.25f+exactPos);
					if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
						ball.transform.position=coloredBallGo.transform.position;
					}
					// Decremented on every ball, whether or not a ball limit applies.
					remainingBallCount--;
					SpecialModeManager.instance.updateRemainingBallCount(remainingBallCount);
					ball.gameObject.SetActive(true);
					updatePlayerBallColor(true);
						PerfectManager.instance.ShootStarted();
						if(isFirstTimeShoot){
							isFirstTimeShoot=false;
							playFireAnim();
							doShootingAnimation();
						}

					
					remainingTimeForShoot=TIME_INTERVAL_BETWEEN_TWO_BALL-timeBetweenShoot;


				}
			}
		}

		// Ends the press: ShootFinished, idle animation, and all burst state cleared.
		if (Input.GetMouseButtonUp(0))
		{
			isPressing=false;
			isGoldenBallFired=false;
			PerfectManager.instance.ShootFinished();
			playIdleAnim();
			isFirstTimeShoot=true;
			lastHitBonusGameObject=null;
			lastPerfectShootTime=0;
		}

		
	}

	/// <summary>
	/// Same reset as a mouse release; DestroyObstacleMode calls it to cut off an ongoing shot.
	/// </summary>
	public void doPerfectShootClicked () {
		isPressing=false;
		isGoldenBallFired=false;
		PerfectManager.instance.ShootFinished();
		playIdleAnim();
		isFirstTimeShoot=true;
		lastHitBonusGameObject=null;
		lastPerfectShootTime=0;
	}

	/// <summary>
	/// Z of the current stage's shooting spot, for example base 0, stage 3 and spacing 5 give 15.
	/// </summary>
	float getPlayerExactPos () {
		return basePositionOfPlayer.z+GameManager.instance.currentStage*GameManager.instance.spaceBetweenStages;
	}
	public void characterChanged(int charIndex){
		// Hides every model and shows only charIndex; an out-of-range index leaves all hidden.
		for(int i=0;i<transform.childCount;i++){
			transform.GetChild(i).gameObject.SetActive(false);
			if(i==charIndex){
				transform.GetChild(i).gameObject.SetActive(true);				
				transform.GetChild(i).GetComponent<CharacterOption>().PlayIdleAnim();
			}
		}
	}
	/// <summary>
	/// Prepares a flat hop of one stage. The ball allowance is restored, all pooled balls are
	/// deactivated, and y is held with speed 0 while z targets one stage ahead at 10 units/s. After
	/// a stage completed in perfect mode, the move starts 0.5 s later.
	/// </summary>
	public void moveForward (bool isStageCompletedInPerfectMode=false) {
		remainingBallCount=SpecialModeManager.instance.getCurrentStageStartBallCount();
		SpecialModeManager.instance.updateRemainingBallCount(remainingBallCount);
		
		isFirstTimeShoot=true;
		BallPool.instance.deActiveAllBalls();
		if(PaintBallPool.instance!=null)
		PaintBallPool.instance.deActiveAllBalls();
		
		playFlyAnim();
		
		// Kills tweens on this transform, such as the recoil loop, so they don't fight MyUpdate's
		// movement.
		DOTween.Kill(transform);
		yTargetPosition=transform.position.y;
		zTargetPosition=transform.position.z+GameManager.instance.spaceBetweenStages;
		yMovingSpeed=0;
		zMovingSpeed=10;
		showLevelCompleted=false;
		if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
			coloredBallGo.SetActive(false);
		}
		if(isStageCompletedInPerfectMode){
			Invoke("startMovingOverCyclinderDelayly",0.5f);
		}
		else{
			isMovingOverCyclinder=true;
		}
	}

	void startMovingOverCyclinderDelayly(){
		isMovingOverCyclinder=true;
	}
	
	/// <summary>
	/// Final flight: 8 forward at 6.5 units/s (about 1.23 s) and 3.2 up at 2 units/s (1.6 s), so
	/// landing waits for y. Movement starts after 0.6 s, and the particle burst plays at 0.4 s.
	/// </summary>
	public void moveVeryForward () {
		isFirstTimeShoot=true;
		BallPool.instance.deActiveAllBalls();
		if(PaintBallPool.instance!=null)
		PaintBallPool.instance.deActiveAllBalls();
		playFlyAnim();
		DOTween.Kill(transform);
		zTargetPosition=transform.position.z+8;
		yTargetPosition=transform.position.y+3.2f;
		yMovingSpeed=2f;
		zMovingSpeed=6.5f;
		showLevelCompleted=true;
		if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
			coloredBallGo.SetActive(false);
		}
		Invoke("startFlying",0.6f);
		Invoke("playKonfek",0.4f);
	}
	void startFlying(){
		isMovingOverCyclinder=true;
		if(SettingsManager.instance!=null &&SettingsManager.instance.toggleForShowBallInsteadOfChar.isOn){
			coloredBallGo.SetActive(false);
		}
	}

	public void playKonfek () {
		particleSystem.gameObject.SetActive(true);
		particleSystem.Play();
	}

	/// <summary>
	/// Moves only the camera container's z, keeping it cameraPlayerZDistance from the player (0
	/// without a SettingsManager).
	/// </summary>
	private void followCamera()
	{
		float zDistance=0f;
		if(SettingsManager.instance!=null)
			zDistance=SettingsManager.instance.cameraPlayerZDistance;
		cameraContainer.position = new Vector3(cameraContainer.position.x,cameraContainer.position.y,transform.position.z + zDistance);
	}

	public void secondChanceUsed () {
		isFirstTimeShoot=true;
		playIdleAnim();
		if(GameManager.instance.gameMode==GameMode.SPECIAL_MODE){
			// Ball allowance is refilled only for special mode stages with a ball limit.
			if(SpecialModeManager.instance.isThereABallLimit()){
				remainingBallCount=SpecialModeManager.instance.getCurrentStageStartBallCount();
				SpecialModeManager.instance.updateRemainingBallCount(remainingBallCount);
			}
		}
	}
	/// <summary>
	/// Bonus payout: 10 times the multiplier without a current block, otherwise destroyed diamonds
	/// times the multiplier, for example 7 diamonds at multiplier 2 give 14.
	/// </summary>
	public void callForGameOver () {
		if(GameManager.instance.getCurrentBlockController()==null){
			GameManager.instance.bonusLevelCompleted(10*GameManager.instance.bonusMultiplier);
		}
		else{
			GameManager.instance.bonusLevelCompleted(GameManager.instance.getCurrentBlockController().bonusCircle.destroyedDiamondCount*GameManager.instance.bonusMultiplier);
		}
	}

}
