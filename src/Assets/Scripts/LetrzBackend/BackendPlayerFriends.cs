/*
 * Keeps the player's PlayFab friends list in memory and changes it through the PlayFab client API.
 * GetFriends fetches the list, loads each friend's user data through Backend, and merges that data
 * into new BackendFriend entries. Only after that does it replace Friends, clear IsDirty and stamp
 * FriendsLastUpdated. Adding a friend, by any of three kinds of identifier, marks the list dirty
 * and reloads it through GetFriends. Removing a friend drops it from the local array without a
 * reload.
 */
using System;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

namespace LetrzBackend
{
    /// <summary>
    /// The player's PlayFab friends list.
    /// </summary>
    [Serializable]
    public class BackendPlayerFriends : IDisposable
    {
        /// <summary>
        /// Selects which field of the PlayFab add-friend request carries the identifier string
        /// passed to AddFriend.
        /// </summary>
        public enum AddFriendType
        {
            PlayFabID,
            Email,
            DisplayName,
        }

        [Serializable]
        public class BackendFriend : BackendUserData
        {
            /// <summary>
            /// Starts from PlayFab's friend info with no avatar; GetFriends then copies the fuller
            /// user data over it when Backend returns an entry with the same ID.
            /// </summary>
            public BackendFriend(FriendInfo friendInfo) : base(friendInfo.FriendPlayFabId)
            {
                this.Username = friendInfo.Username;
                this.DisplayName = friendInfo.TitleDisplayName;
                this.Avatar = BackendUserAvatars.None;
            }
        }

        /// <summary>
        /// Replaced as a whole array by GetFriends and RemoveFriend; null after Dispose until
        /// GetFriends succeeds again.
        /// </summary>
        public BackendFriend[] Friends { get; protected set; }

        /// <summary>True while <see cref="Friends"/> needs to be (re)loaded with <see cref="GetFriends"/>.</summary>
        public bool IsDirty { get; protected set; }

        /// <summary>
        /// UTC time of the last successful GetFriends; null until the first one.
        /// </summary>
        public DateTime? FriendsLastUpdated { get; protected set; }

        /// <summary>
        /// Starts empty and dirty, so a fresh instance signals that a load is still needed.
        /// </summary>
        public BackendPlayerFriends()
        {
            this.Friends = new BackendFriend[0];
            this.IsDirty = true;
        }

        /// <summary>
        /// Chains two requests: the PlayFab friends list, then the friends' user data. State is
        /// replaced and successHandler runs only when both have answered, so a failed step leaves
        /// Friends, IsDirty and FriendsLastUpdated unchanged. A failed list request reaches
        /// errorHandler as a BackendError, and the user-data request is handed the same
        /// errorHandler.
        /// </summary>
        public virtual void GetFriends(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(),
            delegate (GetFriendsListResult result)
            {
                // IDs in the order PlayFab returned them, passed together in one user-data
                // request.
                string[] ids = result.Friends.ConvertAll(x => x.FriendPlayFabId).ToArray();

                // Load the friends' profiles (avatar, pictures, language)
                Backend.Instance.GetUsersData(ids, delegate (BackendUserData[] usersData)
                {
                    List<BackendFriend> friends = new List<BackendFriend>();
                    // Iterates PlayFab's list, not usersData, so a friend with no matching user
                    // data still appears, with only the name fields from FriendInfo.
                    foreach (FriendInfo friendInfo in result.Friends)
                    {
                        BackendFriend friend = new BackendFriend(friendInfo);
                        // Matched by ID, so the merge does not depend on the order or length of
                        // usersData.
                        BackendUserData userData = Array.Find(usersData, x => x.ID == friend.ID);
                        if (userData != null)
                        {
                            userData.CopyTo(friend);
                        }
                        friends.Add(friend);
                    }

                    // Assigned only after every entry is built, so readers do not see a
                    // half-filled list.
                    this.Friends = friends.ToArray();
                    this.IsDirty = false;
                    this.FriendsLastUpdated = DateTime.UtcNow;

                    if (successHandler != null)
                    {
                        successHandler();
                    }
                }, errorHandler, true);
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// Exactly one identifier field of the request is filled from data, chosen by
        /// addFriendType, for example an email for AddFriendType.Email.
        /// </summary>
        public virtual void AddFriend(AddFriendType addFriendType, string data, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            AddFriendRequest request = new AddFriendRequest();
            switch (addFriendType)
            {
                case AddFriendType.PlayFabID:
                    request.FriendPlayFabId = data;
                    break;
                case AddFriendType.Email:
                    request.FriendEmail = data;
                    break;
                case AddFriendType.DisplayName:
                    request.FriendTitleDisplayName = data;
                    break;
            }

            // On success the list is marked dirty and fully reloaded through GetFriends.
            // successHandler therefore runs only after the reload, and a reload failure reaches
            // errorHandler even though the friend was already added.
            PlayFabClientAPI.AddFriend(request,
            delegate (AddFriendResult result)
            {
                // Reload the list with the new friend
                this.IsDirty = true;
                GetFriends(successHandler, errorHandler);
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// A Facebook user is added by its ID, sent as a PlayFab ID.
        /// </summary>
        public void AddFriend(BackendFacebookUserData facebookUser, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            AddFriend(AddFriendType.PlayFabID, facebookUser.ID, successHandler, errorHandler);
        }

        public void AddFriendViaEmail(string email, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            AddFriend(AddFriendType.Email, email, successHandler, errorHandler);
        }

        public void AddFriendViaDisplayName(string displayName, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            AddFriend(AddFriendType.DisplayName, displayName, successHandler, errorHandler);
        }

        /// <summary>
        /// After PlayFab confirms, the friend is taken out of a copy of Friends with List.Remove
        /// and the copy replaces the array. Nothing is reloaded from PlayFab and IsDirty is not
        /// touched.
        /// </summary>
        public virtual void RemoveFriend(BackendFriend friend, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest() { FriendPlayFabId = friend.ID },
            delegate (RemoveFriendResult result)
            {
                List<BackendFriend> list = new List<BackendFriend>(this.Friends);
                list.Remove(friend);
                this.Friends = list.ToArray();

                if (successHandler != null)
                {
                    successHandler();
                }
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// Linear search; returns null when no friend has that ID.
        /// </summary>
        public BackendFriend GetFriendWithID(string id)
        {
            return Array.Find(this.Friends, x => x.ID == id);
        }

        /// <summary>
        /// Disposes every friend and then drops the array, so Friends is null afterwards until
        /// GetFriends assigns it again.
        /// </summary>
        public void Dispose()
        {
            if (this.Friends != null)
            {
                foreach (BackendFriend friend in this.Friends)
                {
                    friend.Dispose();
                }
            }
            this.Friends = null;
        }
    }
}
