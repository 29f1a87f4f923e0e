/*
 * Stores player settings and unlock choices as static properties backed by PlayerPrefs, so each
 * get reads storage and each set writes it. CiftEngelActiveStatus also caches its value in memory
 * after the first read. NoAds is saved as an encrypted string. The last three members are plain
 * static fields that are never written to PlayerPrefs.
 */
using UnityEngine;

public class Values
{
	public static int CharacterID {
		get
		{
			// Returns -999 when no character has been stored; RoadID and BulletID follow the same
			// rule.
			return PlayerPrefs.GetInt("characterID", -999);
		}
		set
		{
			PlayerPrefs.SetInt("characterID", value);
		}
	}
	
	public static int RoadID {
		get
		{
			return PlayerPrefs.GetInt("roadID", -999);
		}
		set
		{
			PlayerPrefs.SetInt("roadID", value);
		}
	}

	public static int BulletID
	{
		get
		{
			return PlayerPrefs.GetInt("bulletID", -999);
		}
		set
		{
			PlayerPrefs.SetInt("bulletID", value);
		}
	}
	
	public static int LevelGroupID
	{
		get
		{
			return PlayerPrefs.GetInt("levelGroupID", 11);
		}
		set
		{
			PlayerPrefs.SetInt("levelGroupID", value);
		}
	}

	public static bool VibrationStatus
	{
		get
		{
			// When nothing is stored, vibration reads as on (default 1) and sound reads as off
			// (default 0).
			return PlayerPrefs.GetInt("vibration", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("vibration", value ? 1 : 0);
		}
	}

	public static bool SoundStatus
	{
		get
		{
			return PlayerPrefs.GetInt("sound", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("sound", value ? 1 : 0);
		}
	}

	public static bool AdaptiveActiveStatus
	{
		get
		{
			return PlayerPrefs.GetInt("AdaptiveActiveStatus", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("AdaptiveActiveStatus", value ? 1 : 0);
		}
	}
	
	public static bool Bonus3ActiveStatus
	{
		get
		{
			return PlayerPrefs.GetInt("Bonus3ActiveStatus", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("Bonus3ActiveStatus", value ? 1 : 0);
		}
	}

	/// <summary>
	/// The value -1 means nothing has been loaded yet. After the first get, later reads use the
	/// cached 0 or 1 and do not touch PlayerPrefs.
	/// </summary>
	private static int _ciftEngelActiveStatus = -1;
	public static bool CiftEngelActiveStatus {
		get
		{
			if (_ciftEngelActiveStatus == -1)
			{
				_ciftEngelActiveStatus = PlayerPrefs.GetInt("CiftEngelActiveStatus", 0);
			}
			
			return _ciftEngelActiveStatus == 1;
		}
		set
		{
			_ciftEngelActiveStatus = value ? 1 : 0;
			PlayerPrefs.SetInt("CiftEngelActiveStatus", value ? 1 : 0);
		}
	}


	public static bool NoAds
	{
		get
		{
			string temp = PlayerPrefs.GetString("NoAds", string.Empty);
			temp = EncryptManager.Decrypt(temp);
			
			// The result is true only when the decrypted text equals "True" exactly, so a missing
			// key or any other text reads as false.
			if (temp.Equals("True"))
			{
				return true;
			}
			return false;
		}
		set
		{
			if (value)
			{
				string temp = "True";
				PlayerPrefs.SetString("NoAds", EncryptManager.Encrypt(temp));
			}
			else
			{
				string temp = "False";
				PlayerPrefs.SetString("NoAds", EncryptManager.Encrypt(temp));
			}
		}
	} 

	public static int DOUBLE_OBSTACLE_DURATION_MULTIPLIER
	{
		get
		{
			return PlayerPrefs.GetInt("DOUBLE_OBSTACLE_DURATION_MULTIPLIER", 100);
		}
		set
		{
			// Writes are clamped, so setting 150 stores 110 and setting 50 stores 80. Reads return
			// the stored value, or 100 when the key is missing.
			PlayerPrefs.SetInt("DOUBLE_OBSTACLE_DURATION_MULTIPLIER", Mathf.Clamp(value, 80, 110));
		}
	}

	public static bool LEAVE_BLOCKS_BROKEN = false;

	public static bool USE_CONVERING_OBSTACLE = true;

	public static int PLAYER_BULLET_INDEX = 0;
}
