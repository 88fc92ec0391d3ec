using System;
using System.Collections.Generic;
using UnityEngine;

using LetrzBackend;

namespace LetrzBackend.Mock
{
  [Serializable]
  public class MockBackendPlayerFriends : BackendPlayerFriends
  {

    [Header("Methods")]
    public bool addFriendSuccessful;
    public BackendError addFriendError;

    [Space(8f)]
    public bool removeFriendSuccessful;
    public BackendError removeFriendError;

    [Space(8f)]
    public bool getFriendsSuccessful;
    public BackendError getFriendsError;

    public override void AddFriend(AddFriendType addFriendType, string data, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
    {
      if (addFriendSuccessful)
      {
        // The friend list is not changed here; only IsDirty is set, and GetFriends clears it
        // again.
        IsDirty = true;

        if (successHandler != null)
        {
          successHandler();
        }
      }
      else
      {
        if (errorHandler != null)
        {
          errorHandler(addFriendError);
        }
      }
    }

    public override void RemoveFriend(BackendFriend friend, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
    {
      if (removeFriendSuccessful)
      {

        // List.Remove drops only the first matching entry and does nothing if the friend is
        // absent. The array is then rebuilt from the list.
        List<BackendFriend> list = new List<BackendFriend>(Friends);
        list.Remove(friend);
        Friends = list.ToArray();

        if (successHandler != null)
        {
          successHandler();
        }
      }
      else
      {
        if (errorHandler != null)
        {
          errorHandler(removeFriendError);
        }
      }
    }

    public override void GetFriends(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
    {
      if (getFriendsSuccessful)
      {
        IsDirty = false;
        // The timestamp is taken in UTC.
        FriendsLastUpdated = DateTime.UtcNow;
        if (successHandler != null)
        {
          successHandler();
        }
      }
      else
      {
        if (errorHandler != null)
        {
          errorHandler(getFriendsError);
        }
      }
    }
  }
}
