/*
 * Runs a collapsible settings menu and toggles the saved vibration and sound flags. Opening and
 * closing fade the sound, vibration and restore buttons with staggered DOTween sequences. The
 * settingsOn flag picks the direction of the next click. The isAnimationPlaying flag makes clicks
 * return early while a fade it started is still running. Awake wires the toggle buttons, starts
 * the menu collapsing, and pushes the stored flags to VibrationManager and SoundManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
	public Image vibrationButton;

	public Image soundButton;

	public Image restoreButton;

	public Sprite vibrationON;

	public Sprite vibrationOFF;

	public Sprite soundON;

	public Sprite soundOFF;

	private bool settingsOn;

	private bool isAnimationPlaying;
	public static SettingsPanel instance;

	private void Awake()
	{
		instance = this;
		// Starting as true makes the SettingsButtonClicked call below take the collapse branch, so
		// the menu begins hidden.
		settingsOn = true;
		vibrationButton.GetComponent<Button>().onClick.AddListener(VibrationButtonClicked);
		soundButton.GetComponent<Button>().onClick.AddListener(SoundButtonClicked);
		SettingsButtonClicked();
		VibrationManager.instance.vibrationOnOff(Values.VibrationStatus);
		SoundManager.instance.soundOnOff(Values.SoundStatus);
		arrangeButtonsStatus();
		isAnimationPlaying = false;
	}

	public void SettingsButtonClicked()
	{
		if (isAnimationPlaying)
		{
			return;
		}
		isAnimationPlaying = true;
		// The fade-outs start at 0, 0.1 and 0.2 seconds for restore, sound and vibration, and each
		// lasts 0.3 seconds. The vibration sequence ends last, at 0.5 seconds, so its OnComplete
		// deactivates all three buttons only after every fade has finished.
		if (settingsOn)
		{
			restoreButton.DOFade(0f, 0.3f);
			Sequence soundbtn = DOTween.Sequence();
			soundbtn.AppendInterval(0.1f);
			soundbtn.Append(soundButton.DOFade(0f, 0.3f));
			Sequence vibrationbtn = DOTween.Sequence();
			vibrationbtn.AppendInterval(0.2f);
			vibrationbtn.Append(vibrationButton.DOFade(0f, 0.3f));
			soundbtn.Play();
			vibrationbtn.Play().OnComplete(delegate
			{
				soundButton.gameObject.SetActive(false);
				vibrationButton.gameObject.SetActive(false);
				restoreButton.gameObject.SetActive(false);
				isAnimationPlaying = false;
			});
		}
		else
		{
			// The buttons are activated before fading in because inactive objects are not drawn.
			// Here vibration fades first, then sound at 0.1 seconds, then restore at 0.2 seconds,
			// whose completion clears the lock.
			soundButton.gameObject.SetActive(true);
			vibrationButton.gameObject.SetActive(true);
			restoreButton.gameObject.SetActive(true);
			vibrationButton.DOFade(1f, 0.3f);
			Sequence soundbtn2 = DOTween.Sequence();
			soundbtn2.AppendInterval(0.1f);
			soundbtn2.Append(soundButton.DOFade(1f, 0.3f));
			Sequence restorebtn2 = DOTween.Sequence();
			restorebtn2.AppendInterval(0.2f);
			restorebtn2.Append(restoreButton.DOFade(1f, 0.3f));
			soundbtn2.Play();
			restorebtn2.Play().OnComplete(delegate
			{
				isAnimationPlaying = false;
			});
		}
		// The flag flips as soon as the click is handled, not when the tweens finish, so it always
		// names the direction of the next click.
		settingsOn = !settingsOn;
	}

	public void hideSettingsPanel()
	{
		// Forcing true makes the next call collapse the menu whatever its state. While a fade is
		// running, the call is ignored and the state is left as it is.
		if (!isAnimationPlaying)
			settingsOn = true;
		SettingsButtonClicked();
	}

	public void VibrationButtonClicked()
	{
		Values.VibrationStatus = !Values.VibrationStatus;
		arrangeButtonsStatus();
	}

	/// <summary>
	/// Every Values read goes through PlayerPrefs, so this method matches each sprite and manager
	/// to the saved flag rather than to any local copy.
	/// </summary>
	private void arrangeButtonsStatus()
	{
		if (Values.VibrationStatus)
		{
			vibrationButton.sprite = vibrationON;
		}
		else
		{
			vibrationButton.sprite = vibrationOFF;
		}
		VibrationManager.instance.vibrationOnOff(Values.VibrationStatus);
		if (Values.SoundStatus)
		{
			soundButton.sprite = soundON;
		}
		else
		{
			soundButton.sprite = soundOFF;
		}
		SoundManager.instance.soundOnOff(Values.SoundStatus);
	}

	public void SoundButtonClicked()
	{
		Values.SoundStatus = !Values.SoundStatus;
		arrangeButtonsStatus();
	}
}
