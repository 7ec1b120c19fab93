/*
 * Connects the game's social layer to the Facebook SDK: login with the friends permission, paged
 * friend-list loading, app invites and feed sharing. GetFriendList sends the first Graph request.
 * OnGetFriendList adds each returned friend as a contact and, while more pages exist and contacts
 * may still be added, requests the next page with itself as callback. Results are reported through
 * the base controller's OnContacts… and OnLogin… methods and through the three invite events. The
 * FB… classes at the end are the JSON shapes that JsonFx maps the friends response onto.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class FacebookController : SoomlaSocialNetworkController
{
    public event Action EventInviteFinished;
    public event Action EventInviteCanceled;
    public event Action EventInviteFailed;
    /// <summary>
    /// One reader instance is reused for every page of the friend list.
    /// </summary>
    private JsonFx.Json.JsonReader m_reader = new JsonFx.Json.JsonReader();
    
    /// <summary>
    /// Requested as both width and height of friend pictures, in pixels.
    /// </summary>
    private const int PictureSize = 100;

    /// <summary>
    /// Both read the SDK's current access token each time they are called, so they are meaningful
    /// only after a login.
    /// </summary>
    public string FacebookId { get { return AccessToken.CurrentAccessToken.UserId; } }
    public string FacebookToken { get { return AccessToken.CurrentAccessToken.TokenString; } }
    protected override Soomla.Profile.Provider Provider { get { return Soomla.Profile.Provider.FACEBOOK; } }
    protected override string ControllerName { get { return "FacebookController"; } }

    [Conditional("DEBUG_FACEBOOK_CONTROLLER")]
    protected void Log(string message)
    {
        UnityEngine.Debug.Log(ControllerName + ": " + message);
    }

    public override void Init()
    {
        base.Init();
    }

    public override void DeInit()
    {
        base.DeInit();
    }

    public override void GetFriendList()
    {
        OnStartGettingContacts();
        // Asks for 30 friends per page; {1} appears twice, so the picture is requested 100 by 100.
        string query = string.Format("me/friends?limit={0}&fields=id,name,picture.width({1}).height({1})", 30, PictureSize);
        FB.API(query, HttpMethod.GET, OnGetFriendList);
    }

    protected override void OnSoomlaProfileInited()
    {
        base.OnSoomlaProfileInited();
        // Runs after the base profile setup has finished.
        FB.ActivateApp();
    }

    private void OnGetFriendList(IGraphResult result)
    {
        if (result.Cancelled)
        {
            OnGetContactsFailed();
            return;
        }
        if (!String.IsNullOrEmpty(result.Error))
        {
            OnGetContactsFailed();
            return;
        }
        // An empty body is treated as a completed fetch with no further contacts.
        if (String.IsNullOrEmpty(result.RawResult))
        {
            OnContactsGot();
            return;
        }
        FBFriendsData data = m_reader.Read<FBFriendsData>(result.RawResult);
        if (data == null || data.data == null)
        {
            OnGetContactsFailed();
            return;
        }

        foreach (FBUserData resultData in data.data)
        {
            AddContact(resultData);
        }
        // Paging stops either when Graph returns no next link or when the base controller no
        // longer accepts contacts.
        if (data.HasMore && CanAddContacts)
        {
            if (data.paging == null || String.IsNullOrEmpty(data.paging.next))
            {
                OnGetContactsFailed();
                return;
            }
            // The next link is an absolute URL. Only the part from "friends?" is kept and
            // re-rooted at "me/", for example ".../12345/friends?limit=30&after=X" becomes
            // "me/friends?limit=30&after=X".
            int friendsIndex = data.paging.next.IndexOf("friends?", StringComparison.InvariantCulture);
            if (friendsIndex == -1)
            {
                OnGetContactsFailed();
                return;
            }
            string query = data.paging.next.Substring(friendsIndex);
            query = string.Format("me/{0}", query);
            // Recursive paging: the same callback handles every page until a stop condition is
            // met.
            FB.API(query, HttpMethod.GET, OnGetFriendList);
        }
        else
        {
            OnContactsGot();
        }
    }

    public void SendInvitationMessage()
    {
        Uri appLinkUrl = new Uri("https://fb.me/YOUR_APP_LINK_ID");
        FB.Mobile.AppInvite(appLinkUrl, null, OnAppInviteResult);
    }
    public void ShareFeedInvitationPost()
    {
        SharePostOnOwnPage("This is my test message", "My name", "My caption", "My description",
                            "www.yandex.ru", "http://hdwallpaperia.com/wp-content/uploads/2014/01/Firework-Wallpaper-High-Resolution.jpg");
    }
    protected override void LoginInner()
    {
        // Only the friends read permission is requested, enough for the friend-list query above.
        var perms = new List<string>() { "user_friends" }; // https://developers.facebook.com/docs/facebook-login/permissions/
        FB.LogInWithReadPermissions(perms, OnFBLoggined);
    }
    private void OnFBLoggined(ILoginResult result)
    {
        // Cancellation is checked before the error text, so a cancelled login never reports as
        // failed.
        if (result.Cancelled)
        {
            OnLoginCanceled();
            return;
        }
        if (!String.IsNullOrEmpty(result.Error))
        {
            OnLoginFailed(result.Error);
            return;
        }
        OnLoginFinished();
    }
    private void OnAppInviteResult(IAppInviteResult result)
    {
        // Exactly one of the three invite events fires per result.
        if (result.Cancelled)
        {
            EventInviteCanceled.SafeInvoke();
            return;
        }
        if (!string.IsNullOrEmpty(result.Error))
        {
            EventInviteFailed.SafeInvoke();
            return;
        }
        EventInviteFinished.SafeInvoke();
    }
}
[Serializable]
public class FBFriendsData
{
    public List<FBUserData> data;
    public FBPagingData paging;
    public FBSummaryData summary;

    public bool HasMore
    {
        get
        {
            // True only when Graph supplied a non-empty next link.
            return paging != null && !string.IsNullOrEmpty(paging.next);
        }
    }
}

[Serializable]
public class FBUserData : IUserProfile
{
    public string id;
    public string name;
    public FBPictureData picture;


    public string UserID { get { return id; } }
    public string Name { get { return name; } }
    /// <summary>
    /// Reads the nested picture.data.url that the friends query asked for.
    /// </summary>
    public string AvatarUrl { get { return picture.data.url; } }
}

[Serializable]
public class FBPictureData
{
    public FBPictureDataData data;
}
[Serializable]
public class FBPictureDataData
{
    public int height;
    public int width;
    public bool is_silhouette;
    public string url;

}

[Serializable]
public class FBPagingData
{
    public string previous;
    public string next;
}

[Serializable]
public class FBSummaryData
{
    public int total_count;
}
