/*
 * Mirrors Photon's lobby room list as RoomListing rows keyed by room name. Each update is applied
 * one room at a time. A room flagged RemovedFromList has its row destroyed. Any other room
 * refreshes its existing row or gets a new one. ClearRooms destroys every row.
 */
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;

namespace Main_Menu
{
    //Script to handle list of global rooms
    public class RoomList : MonoBehaviourPunCallbacks
    {
        [SerializeField] private Transform _content;
        [SerializeField] private RoomListing _roomListing;

        private readonly List<RoomListing> _listings = new List<RoomListing>();

        #region Photon Callbacks

        public override void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            //checks if room got removed
            foreach (RoomInfo info in roomList)
            {
                if (info.RemovedFromList)
                {
                    // A removed room that has no row is ignored.
                    int index = _listings.FindIndex(x => x.RoomInfo.Name == info.Name);
                    if (index != -1)
                    {
                        Destroy(_listings[index].gameObject);
                        _listings.RemoveAt(index);
                    }
                }
                else
                {
                    // The room name is the key, so a room already listed has its row refreshed
                    // with the new info.
                    int index = _listings.FindIndex(x => x.RoomInfo.Name == info.Name);
                    if (index == -1)
                    {
                        //add new listing
                        RoomListing listing = Instantiate(_roomListing, _content);
                        if (listing != null)
                        {
                            listing.SetRoomInfo(info);
                            _listings.Add(listing);
                        }
                    }
                    else
                        _listings[index].SetRoomInfo(info);
                }
            }
        }

        #endregion

        #region Publlic Functions

        public void ClearRooms()
        {
            foreach (RoomListing listing in _listings)
                Destroy(listing.gameObject);
            _listings.Clear();
        }

        #endregion
    }
}
