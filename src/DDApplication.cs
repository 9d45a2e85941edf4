/*
 * Base MonoBehaviour for a game's entry object. The first Awake in the process runs
 * OnApplicationEnter. The first Start in a scene not named "LogoScene" runs DDApp.onStageEnter and
 * OnApplicationStageEnter, then builds a persistent "DDApplicationAvatar" object holding an
 * Avatar, a DDLoom and a clone of this component marked as the avatar. The Avatar forwards pause,
 * resume and quit to the clone's virtual hooks and draws the debug box while DDAppInfo is in debug
 * state. Static flags make both setup steps run once across all scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lanreto
{
    public abstract class DDApplication : MonoBehaviour
    {
        protected DDApplication()
        {
        }

        /// <summary>
        /// Lives on the persistent object and calls the hooks on the cloned application, not on the
        /// scene's own instance.
        /// </summary>
        private class Avatar : MonoBehaviour
        {
            public DDApplication application;

            public void OnGUI()
            {
                if (DDAppInfo.state == DDAppInfo.State.debug)
                {
                    DDAppInfo.showDebugBox();
                }
            }

            private void OnApplicationPause(bool paused)
            {
                if (paused)
                {
                    DDLog.debug("DDApplication.onPause @" + SceneManager.GetActiveScene().name);
					application.onPause();
                }
                else
                {
                    DDLog.debug("DDApplication.onResume @" + SceneManager.GetActiveScene().name);
					application.onResume();
                }
            }

			/// <summary>
			/// onExit runs before DDApp.destroy, so subclass exit code still sees the app before it
			/// is torn down.
			/// </summary>
			public void OnApplicationQuit()
            {
				DDLog.debug("DDApplication.onExit @" + SceneManager.GetActiveScene().name);
				application.onExit();
				DDApp.destroy();
			}
        }

        //本身只有由第1个scene带入，第2个scene以后就开不唤醒，所有用static

        private static bool _OnApplicationEntered = false;
        private static bool _OnApplicationStageEntered = false;
        private static GameObject avatarObj = null;

        protected abstract void OnApplicationEnter();

        protected abstract void OnApplicationStageEnter();

        //以下从Avatar代理
		public virtual void onPause(){}
        public virtual void onResume(){}
		public virtual void onExit(){}

        /// <summary>
        /// True only on the clone created in Start; it makes that clone's Start and OnDestroy
        /// return at once so it never repeats setup.
        /// </summary>
        private bool _isAvatar = false;

        public bool IsAvatar()
        {
            return _isAvatar;
        }

        public void Awake()
        {
            if (IsAvatar())
            {
                return;
            }

            DDLog.debug(name + ".Awake >>>>>>>>>>>>>>>>> @" + SceneManager.GetActiveScene().name);
            
            if (!_OnApplicationEntered)
            {
                _OnApplicationEntered = true;

                DDGlobal.Test();

                OnApplicationEnter();
            }
        }

        public void Start()
        {
            if (IsAvatar())
            {
                return;
            }
            
            DDLog.debug(name + ".Start >>>>>>>>>>>>>>>>> @" + SceneManager.GetActiveScene().name);
            // Stage setup is skipped in "LogoScene" and happens in the first other scene whose
            // entry object reaches Start.
            if (!_OnApplicationStageEntered && !SceneManager.GetActiveScene().name.Equals("LogoScene"))
            {
                _OnApplicationStageEntered = true;

                DDApp.onStageEnter();
                OnApplicationStageEnter();

                avatarObj = new GameObject("DDApplicationAvatar");
                
                Avatar avatar = avatarObj.AddComponent<Avatar>();
                // Instantiate runs the clone's Awake before _isAvatar is set below. That Awake
                // only logs, because _OnApplicationEntered is already true by then.
                avatar.application = (DDApplication)Instantiate(this);
                avatar.application._isAvatar = true;
                //在代理开启异步Loom
                avatarObj.AddComponent<DDLoom>();

                // Both the avatar object and the cloned application are kept alive across scene
                // loads.
                DontDestroyOnLoad(avatarObj);
                DontDestroyOnLoad(avatar.application);
            }
        }

        public void OnDestroy()
        {
            if(IsAvatar())
            {
                return;
            }
            DDLog.debug(name + ".OnDestroy >>>>>>>>>>>>>>>>> @" + SceneManager.GetActiveScene().name);
        }
    }
}
