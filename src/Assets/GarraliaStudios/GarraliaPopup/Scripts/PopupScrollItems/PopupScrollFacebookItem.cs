/*
 * Button item that carries a Facebook user's data. The row label comes from the user's FullName,
 * so facebookUser must not be null. The visuals read the ID and DisplayName from FacebookUserData.
 */
using System;
using UnityEngine;
using LetrzBackend;

public class PopupScrollFacebookItem : PopupScrollButton
{
    public BackendFacebookUserData FacebookUserData;

    public PopupScrollFacebookItem(BackendFacebookUserData facebookUser, Action onSelected) : base(facebookUser.FullName, onSelected)
    {
        FacebookUserData = facebookUser;
    }

    public PopupScrollFacebookItem(BackendFacebookUserData facebookUser, Icons.IconTypes iconType, Action onSelected) : base(facebookUser.FullName, iconType, onSelected)
    {
        FacebookUserData = facebookUser;
    }
}
