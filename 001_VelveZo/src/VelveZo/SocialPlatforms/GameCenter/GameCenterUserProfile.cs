/*
 * Holds an id and user name fixed at construction. isFriend, state and image are getter-only
 * properties that are never assigned, so they always return their type's default value.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace VelveZo.SocialPlatforms.GameCenter 
{
	public class GameCenterUserProfile : IUserProfile
	{
		public string userName
		{
			get
			{
				return _username;
			}
		}

		public string id
		{
			get
			{
				return _id;
			}
		}

		public bool isFriend
        {
            get;
        }

        public UserState state
        {
            get;
        }

        public Texture2D image
        {
            get;
        }

        private string _id = "";
		private string _username = "";

		public GameCenterUserProfile(string id_, string username_)
		{
			_id = id_;
			_username = username_;
		}
	}
}
