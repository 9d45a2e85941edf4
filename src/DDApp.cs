/*
 * Bridges the app lifecycle between Unity and the native lanreto library. initialize records the
 * calling thread as the main thread and sets the platform. It then starts logging, hands native
 * code the pause and resume wrappers, initializes the native side, and pulls app info and
 * promotion data. Native pause, resume and share callbacks arrive in static wrappers that forward
 * to handlers set from C#. Pause and resume go through runInMainThread and, when no handler is
 * set, stop or restart the time scale and audio. destroy reaches native code at most once.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using AOT;

namespace Lanreto
{
    /// <summary>
    /// Values come from casting the integer returned by the native DDPlatform export, so they must
    /// match its codes; an unlisted code stays a bare number after the cast.
    /// </summary>
    public enum DDPlatform
    {
        Unkonw = 0,
        Ios = 1,
        Android = 2,
        Win32 = 3,
        Mac = 8,
    }

    public class DDApp
    {
        private static bool initialized = false;

        private static int mainThreadId = -1;

        public delegate void ShareAppCallbackDelegate(int type, int result);
        private static ShareAppCallbackDelegate shareAppDele = null;

        [DllImport("lanreto", EntryPoint = "DDApp_initialize")]
        private static extern void _initialize(int serviceId, int serviceVersion, int channelId, string props);
        [DllImport("lanreto", EntryPoint = "DDApp_onStageEnter")]
        public static extern void onStageEnter();
        [DllImport("lanreto", EntryPoint = "DDApp_getAppVersion")]
        public static extern int getAppVersion();
        [DllImport("lanreto", EntryPoint = "DDApp_getAppPackageName")]
        private static extern IntPtr _getAppPackageName();
        
        public static void initialize(int serviceId, int serviceVersion, int channelId, string props)
        {
            if (initialized)
            {
                return;
            }
            initialized = true;

            // The thread that calls initialize becomes the main thread for isInMainThread and
            // runInMainThread, so it should be Unity's main thread, because _pause and _resume
            // touch Time and AudioListener.
            mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            // init global first, some other object may depend on it
            DDGlobal.initialize();
            DDLog.initialize();
            // Registration happens before _initialize, so pause or resume events that native code
            // raises during initialization can already reach pause and resume.
            RegisterPauseAndResumeFunc();

            DDLog.debug("DDApp.initialize >>>>>>>>>>>>>>>>>>>>>>>");

            DDLog.debug("Application.dataPath: " + Application.dataPath);
            DDLog.debug("Application.streamingAssetsPath: " + Application.streamingAssetsPath);
            DDLog.debug("Application.persistentDataPath: " + Application.persistentDataPath);

            // Native init receives the raw arguments, and DDAppInfo.synchronize then reads them
            // back through a callback, so the DDAppInfo getters hold real values only after this
            // point.
            _initialize(serviceId, serviceVersion, channelId, props);

            DDAppInfo.synchronize();

            Ant.InPromotion.synchronize();
        }

        public static string getAppPackageName()
        {
            // Native code allocates the string; GetCppAllocStringAndFree copies it as ANSI and
            // then releases the pointer, so p must not be used afterwards.
            IntPtr p = _getAppPackageName();
            return DDGlobal.GetCppAllocStringAndFree(p);
        }

        private static Action pauseFunc = null;
        private static Action resumeFunc = null;

        [DllImport("lanreto", EntryPoint = "DDApp_RegisterPauseAndResumeFunc")]
        private static extern void RegisterPauseAndResumeFunc(Action pauseFunc, Action resumeFunc);
        // Kept in static fields so native code can call them after registration.
        private static Action _pauseDele = new Action(pause);
        private static Action _resumeDele = new Action(resume);
        private static void RegisterPauseAndResumeFunc()
        {
            RegisterPauseAndResumeFunc(_pauseDele, _resumeDele);
        }

        public static void SetPauseFunc(Action pauseFunc)
        {
            DDApp.pauseFunc = pauseFunc;
        }

        public static void SetResumeFunc(Action resumeFunc)
        {
            DDApp.resumeFunc = resumeFunc;
        }

        [MonoPInvokeCallback(typeof(Action))]
        public static void pause()
        {
            // Native code may call this from another thread; runInMainThread runs _pause inline on
            // the main thread and otherwise queues it on DDLoom.
            runInMainThread(_pause);
        }
        private static void _pause()
        {
            DDLog.debug("DDApp.pause >>>>>>>>>>>>>>>>>>>>>>>" + isInMainThread());
            if(pauseFunc != null)
            {
                pauseFunc();
            }
            else
            {
                // With no handler set, timeScale 0 freezes scaled time and AudioListener.pause
                // mutes audio; _resume sets timeScale to 1, not to any value it held before.
                Time.timeScale = 0;
                AudioListener.pause = true;
            }
        }

        [MonoPInvokeCallback(typeof(Action))]
        public static void resume()
        {
            runInMainThread(_resume);
        }
        private static void _resume()
        {
            DDLog.debug("DDApp.resume >>>>>>>>>>>>>>>>>>>>>>>" + isInMainThread());
            if(resumeFunc != null)
            {
                resumeFunc();
            }
            else
            {
                Time.timeScale = 1;
                AudioListener.pause = false;
            }
        }

        /// <summary>
        /// Set before _destroy runs, so later calls return without reaching native code; nothing in
        /// this class resets it.
        /// </summary>
        private static bool _destroied = false;
        [DllImport("lanreto", EntryPoint = "DDApp_destroy")]
        private static extern void _destroy();
        public static void destroy()
        {
            if (_destroied)
            {
                return;
            }
            DDLog.debug("DDApp.destroy >>>>>>>>>>>>>>>>>>>>>>>" + isInMainThread());
            _destroied = true;
            _destroy();
        }

        [DllImport("lanreto", EntryPoint = "DDApp_exit")]
        private static extern void _exit();
        public static void exit()
        {
            // Android shuts down through the native exit export and other platforms use
            // Application.Quit; platform stays Unkonw until DDGlobal.initialize sets it, so an
            // early call takes the Application.Quit branch.
            if(DDGlobal.platform == DDPlatform.Android)
            {
                _exit();
            }
            else
            {
                Application.Quit();
            }
        }

        [DllImport("lanreto", EntryPoint = "DDApp_sendNotification")]
        public static extern void sendNotification(int id, string content, int delay);

        [DllImport("lanreto", EntryPoint = "DDApp_openWebBrowser")]
        private static extern void _openWebBrowser(string url, int mode);
        /// <summary>
        /// 打开本地默认浏览器。
        /// 指定该浏览器打开并指定的link
        /// </summary>
        /// <param name="url">Link.</param>
        public static void openWebBrowser(string url, int mode = 0)
        {
            _openWebBrowser(url, mode);
        }

        [DllImport("lanreto", EntryPoint = "DDApp_evaluateApp")]
        private static extern void _evaluateApp(bool intro);
        /// <summary>
        /// 评价应用
        /// </summary>
        /// <param name="intro">是否介绍、再次询问功能，暂时不实现。一般为false</param>
        public static void evaluateApp(bool intro = false)
        {
            _evaluateApp(intro);
        }

        [DllImport("lanreto", EntryPoint = "DDApp_shareApp")]
        private static extern void _shareApp(string title, string content);
        /// <summary>
        /// 分享应用
        /// </summary>
        /// <param name="title">标题</param>　　　
        /// <param name="content">分享内容</param>
        public static void shareApp(string title = "", string content = "")
        {
            _shareApp(title, content);
        }

        [DllImport("lanreto", EntryPoint = "DDApp_setShareAppCallback")]
        private static extern void _setShareAppCallback(ShareAppCallbackDelegate dele);
        [MonoPInvokeCallback(typeof(ShareAppCallbackDelegate))]
        private static void _ShareAppCallbackDelegate(int type, int result)
        {
            // Native share results arrive here; type and result pass through unchanged and are
            // dropped after logging if no handler is set.
            DDLog.debug("DDApp._ShareAppCallbackDelegate " + type + ", " + result);
            if(shareAppDele != null)
            {
                shareAppDele(type, result);
            }
        }
        // Kept in a static field, like _payDele, so native code can call it later.
        private static ShareAppCallbackDelegate _shareAppDele = new ShareAppCallbackDelegate(_ShareAppCallbackDelegate);
        public static void setShareAppCallback(ShareAppCallbackDelegate dele)
        {
            // The handler is stored before registering, so a callback raised right away finds it;
            // each call replaces the previous handler.
            shareAppDele = dele;
            _setShareAppCallback(_shareAppDele);
        }

        public static bool isInMainThread()
        {
            return System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId;
        }
        public static void runInMainThread(Action action)
        {
            // On the main thread the action runs before runInMainThread returns; otherwise it is
            // queued and runs later, so callers cannot count on its effects being visible on
            // return.
            if(isInMainThread())
            {
                action();
                return;
            }
            DDLoom.QueueOnMainThread(action);
        }

    }
}
