/*
 * Certifies the account by a per-device ID. Start reports success at once, and the ID is kept in
 * encrypted preferences.
 */
using UnityEngine;

public class DeviceIdCertifierImpl : AccountCertifierImpl
{
	public DeviceIdCertifierImpl() { }

    public override bool Start(System.Action<AccountCertifyError> callback)
    {
		isCertified = true;
        callback(AccountCertifyError.None);
        return true;
    }

    public override string accountId
    {
        get
        {
			string deviceId = EncryptedPlayerPrefs.GetString("DEVICE_ID", string.Empty);;
			// On first read the device's unique identifier is stored and saved, so later reads
			// return the stored value. Reset deletes the key, so the next read stores it again.
			if(string.IsNullOrEmpty(deviceId))
			{
				deviceId = SystemInfo.deviceUniqueIdentifier;
				EncryptedPlayerPrefs.SetString("DEVICE_ID", deviceId);
				PlayerPrefsWrapper.Save();
			}
			return deviceId;

        }
    }
	
	public override void Reset(System.Action callback)
	{
		EncryptedPlayerPrefs.DeleteKey("DEVICE_ID");
		PlayerPrefsWrapper.Save();
		base.Reset(callback);
	}
}
