/*
 * Shows a profile image on a UITexture once ProfilePhotoManager can supply it. setPhoto hides the
 * texture, then polls GetTexture every 0.1 seconds until a texture comes back and shows it;
 * finishLoad becomes true afterwards, and also at once for an empty URL.
 */
using UnityEngine;
using System.Collections;

public class ProfilePhoto : MonoBehaviour
{
    public UITexture photoTextureObj = null;
    public bool finishLoad = false;

    public void SetProfileUrl(string url)
	{
        StartCoroutine(setPhoto(url));
	}

    IEnumerator setPhoto(string profileUrl)
    {
        photoTextureObj.gameObject.SetActive(false);

        while(!string.IsNullOrEmpty(profileUrl))
        {
		    try
			{
			    // Null means the image is still queued or downloading; exceptions are logged and
			    // polling continues.
			    Texture2D t = (Texture2D)ProfilePhotoManager.instance.GetTexture(profileUrl);
                if(null != t)
				{
                    photoTextureObj.material.mainTexture = (Texture)t;
                    photoTextureObj.gameObject.SetActive(true);
                    break;
                }
            }
            catch(System.Exception err)
            {
                CommonTools.LogError(err.ToString());
            }

            yield return new WaitForSeconds(0.1f);
        }

        finishLoad = true;
    }
}
