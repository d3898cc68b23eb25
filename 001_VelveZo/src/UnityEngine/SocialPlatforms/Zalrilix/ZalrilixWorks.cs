/*
 * Achievement and profile types that keep all their state locally and call no service.
 * ReportProgress and Clear do nothing and never invoke the callback. Achievement progress is an
 * integer count out of maxProgress, with percentCompleted derived from it. Profiles report a fixed
 * Online state, are never friends, and have no image.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms.Zalrilix
{
    public class ZalrilixAchievement : IAchievement, IClearableAchievement, IAchievementProgress
    {
        private int _currentProgress = 0;
        public int currentProgress
        {
            get {
                return _currentProgress;
            }
            set {
                // Clamped to the maxProgress in effect now, so assign maxProgress first.
                _currentProgress = Mathf.Clamp(value, 0, _maxProgress);
            }
        }

        private int _maxProgress = 1;
        public int maxProgress
        {
            get {
                return _maxProgress;
            }
            set {
                _maxProgress = Mathf.Max(1, value);
            }
        }
        
        #region IAchievement implementation
        public string id {
            get;
            set;
        }

        public double percentCompleted
        {
            get
            {
                return (100f * _currentProgress / _maxProgress);
            }
            set
            {
                // With maxProgress 4, setting 60 percent stores (int)2.4 = 2, which reads back as
                // 50.
                _currentProgress = (int)(_maxProgress * Mathf.Clamp((float)value, 0f, 100f) / 100f);
            }
        }

        public bool hidden {
            get;
            set;
        }

        public DateTime lastReportedDate {
            get;
            set;
        }

        #endregion

        public bool completed { get { return percentCompleted >= 100d; } }

        public void ReportProgress (Action<bool>callback)
        {
        }

        public void Clear()
        {
        }
    }
    public class ZalrilixUserProfile : IUserProfile
    {
        string _id = "";
        string _name = "";
        /// <summary>
        /// Only an empty string falls back to the id. new ZalrilixUserProfile("p1") has userName
        /// "p1", while an explicit null name stays null.
        /// </summary>
        public ZalrilixUserProfile(string id, string name = "") {
            _id = id;
            if (name == "")
            {
                _name = _id;
            }
            else
            {
                _name = name;
            }
        }
        public virtual string id {
            get {
                return _id;
            }
        }

        public virtual string userName {
            get {
                return _name;
            }
        }

        public virtual Texture2D image {
            get {
                return null;
            }
        }

        public virtual bool isFriend {
            get {
                return false;
            }
        }

        public virtual UserState state {
            get {
                return UserState.Online;
            }
        }
    }

}
