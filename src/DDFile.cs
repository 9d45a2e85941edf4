/*
 * Builds paths under a root directory supplied by native code and loads image files into sprites.
 * getRoot asks native code for the root on every call, and the three directory helpers append
 * fixed subfolder names to it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Lanreto
{
    public class DDFile
    {
        [DllImport("lanreto", EntryPoint = "DDFile_getRoot")]
        private static extern IntPtr _getRoot();
        // 读写根目录，包含最基础的数据
        public static string getRoot()
        {
            IntPtr ptr = _getRoot();
            return DDGlobal.GetCppAllocStringAndFree(ptr);
        }
        // cpk资源的解压目录
        public static string getResDir()
        {
            return getRoot() + "/ddres";
        }
        public static string getDataDir()
        {
            return getRoot() + "/ddata";
        }
        public static string getCacheDir()
        {
            return getRoot() + "/ddcache";
        }
        // 嘎嘎好用的LoadSprite
        public static Sprite LoadSprite(string path)
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            fileStream.Seek(0, SeekOrigin.Begin);
            byte[] array = new byte[fileStream.Length];
            fileStream.Read(array, 0, (int)fileStream.Length);
            fileStream.Close();
            fileStream.Dispose();
            // LoadImage resizes the texture to the decoded image, so the initial 100 by 100 size
            // does not last; the rect below covers the whole image, and pivot (0.5, 0.5) is its
            // centre.
            Texture2D texture2D = new Texture2D(100, 100);
            texture2D.LoadImage(array);
            return Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
        }
    }
}
