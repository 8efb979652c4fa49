/*
 * Manages the main-menu sign-in panels through GooglePlayServicesManager. If the user is already
 * signed in, Start shows the cached name and avatar. Otherwise, when GameState.AutoLogin is set,
 * it starts sign-in at once. Each sign-in or sign-out hands the manager two callbacks. One shows
 * the sign-in panel; the other sets the gamertag, starts the avatar download, turns AutoLogin on
 * and syncs achievements.
 */
using System;
using System.Collections;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class SignInHandler : MonoBehaviour {

    public GameObject PropagandaScreen;
    public GameObject PanelSignIn;
    public GameObject PanelGamertag;
    public Text GamertagText;
    public Image AvatarImage;

    /// <summary>
    /// Static, so a later instance's Start can show the last received name and avatar without
    /// signing in again.
    /// </summary>
    private static string PlayerName = string.Empty;
    private static Sprite PlayerAvatar;

    private bool IsUserSignedIn()
    {
        return GooglePlayServicesManager.Instance.IsSignedIn();
    }

    private void SignIn()
    {
        // The callbacks are assigned, replacing any earlier ones, before SignIn so the results
        // reach this instance.
        GooglePlayServicesManager.Instance.CancelSignInScreen = SignInFailedScreen;
        GooglePlayServicesManager.Instance.PlayerInfoReceived = PlayerInfoReceived;
		GooglePlayServicesManager.Instance.SignIn();
	}

    private void SignOut()
    {
        GooglePlayServicesManager.Instance.CancelSignInScreen = SignInFailedScreen;
        GooglePlayServicesManager.Instance.PlayerInfoReceived = PlayerInfoReceived;
        GooglePlayServicesManager.Instance.SignOut();
    }

    private void SynchronizeAchievements()
    {
        GooglePlayServicesManager.Instance.SynchronizeAchievements();
    }

	// Use this for initialization
	void Start ()
	{
	    // When signed out with AutoLogin off, the panels are left as they are set up in the scene.
	    if (IsUserSignedIn())
	    {
	        try
	        {
	            GamertagText.text = PlayerName;
	            AvatarImage.sprite = PlayerAvatar;
	            SetProfileScreen();
	        }
	        catch (Exception e)
	        {
                Debug.Log(e.Message + " " + e.InnerException);
	        }
	    }
	    else if (!IsUserSignedIn() && GameState.AutoLogin)
	    {   
            AutoSignIn();
        }
	}

    public void SignInToRemotePlatformServices()
    {
        AutoSignIn();
    }

    public void CancelAutoSignIn()
    {
        // Saved before signing out so the next Start does not sign in automatically.
        GameState.AutoLogin = false;
        GameState.SaveData();
        SignOut();
    }

    private void AutoSignIn()
    {
        // Shows the profile panel with localized loading text until PlayerInfoReceived writes the
        // name.
        SetProfileScreen();
        GamertagText.text = Language.Get("MAINMENU_LOADINGPROFILE");
        SignIn();
    }

    private void SignInFailedScreen()
    {
        PropagandaScreen.SetActive(true);
        PanelSignIn.SetActive(true);
        PanelGamertag.SetActive(false);
    }

    private void SetProfileScreen()
    {
		PropagandaScreen.SetActive(false);
		PanelSignIn.SetActive(false);
		PanelGamertag.SetActive(true);
    }

    private void PlayerInfoReceived(string name, string profileUri)
    {
        GamertagText.text = PlayerName = name;
        if (!string.IsNullOrEmpty(profileUri))
        {
            StartCoroutine(DownloadUserImage(profileUri));
        }
        // Only saves when the flag actually changes.
        if(!GameState.AutoLogin)
        {
            GameState.AutoLogin = true;
            GameState.SaveData();
        }
        //Calls another method to syncronize achievements
        SynchronizeAchievements();
    }

    IEnumerator DownloadUserImage(string uri)
    {
        WWW request = new WWW(uri);
        yield return request;
        // On success the whole texture becomes a centre-pivot sprite and is cached in
        // PlayerAvatar; a download error switches back to the sign-in panel.
        if (request.error == null)
        {
            var image = AvatarImage;
            var sprite = Sprite.Create(request.texture, new Rect(0, 0, request.texture.width, request.texture.height),
                new Vector2(0.5f, 0.5f));
            AvatarImage.sprite = sprite;
			image.sprite = PlayerAvatar = sprite;
		}
        else
        {
            SignInFailedScreen();
        }
    }
}
