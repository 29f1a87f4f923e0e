/*
 * Gates haptic feedback behind a flag that starts false until vibrationOnOff sets it. doVibrate
 * triggers a light impact through the NiceVibrations demo manager, and both perfect-related
 * methods trigger a medium impact.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;

public class VibrationManager : MonoBehaviour
{
	public NiceVibrationsDemoManager niceVibrationsDemoManager;
	public static VibrationManager instance;
	private bool IS_VIBRATION_ON;

	void Awake()
	{
		instance = this;
	}
	
	public void doVibrate()
	{
		if (IS_VIBRATION_ON)
		{
			niceVibrationsDemoManager.TriggerLightImpact ();
		}
	}

	public void vibrationOnOff(bool state)
	{
		IS_VIBRATION_ON = state;
	}


	#region Vibration for My Works

	public void doVibrateForPerfectIsReady()
	{
		if (IS_VIBRATION_ON)
		{
			niceVibrationsDemoManager.TriggerMediumImpact ();
		}
	}

	public void doVibrateForPerfectUsed()
	{
		if (IS_VIBRATION_ON)
		{
			niceVibrationsDemoManager.TriggerMediumImpact ();
		}
	}

	#endregion
	
}
