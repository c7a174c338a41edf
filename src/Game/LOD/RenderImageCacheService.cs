/*
 * Stores rendered images as PNG files under persistentDataPath/RenderCache, each named by a hash
 * of key, game version, width and height. Saving copies a RenderTexture into a temporary
 * Texture2D, encodes and writes it, then trims the folder. Trimming compares an in-memory file
 * count with ImageCacheProperties limits. Loading reads the file back into a new texture or
 * returns null.
 */
using System;
using System.IO;
using System.Linq;
using Game.Core;
using Game.LOD;
using Game.Network;
using UnityEngine;

namespace Game.LOD
{
    /// <summary>
    ///     Сервис кеширования рендеров мехов
    /// </summary>
    public class RenderImageCacheService : Service
    {
        private string ImageCacheFolder
        {
            get
            {
                return Application.persistentDataPath + "/RenderCache";
            }
            
        }
        /// <summary>
        /// Seeded from the folder's file count in Begin, raised on each successful write (even one
        /// that overwrites an existing file) and set to MinCacheSize after a trim.
        /// </summary>
        private int _cacheRecordsCount;
        public override void Begin()
        {
            try
            {
    			if (!Directory.Exists(ImageCacheFolder))
    			{
    				Directory.CreateDirectory(ImageCacheFolder);
    			}

                _cacheRecordsCount = GetCacheRecordsCount();
            }
            catch (Exception)
            {
    		}
        }

        public override void End()
        {
        }

        /// <summary>
        ///     Пытается загрузить рендер из кэша
        /// </summary>
        /// <param name="key">Ключ/Хеш рендера</param>
        /// <param name="width">Ширина рендера. Нужна в случае, если в будущем уже не будет ссылаться на рендер</param>
        /// <param name="height">Высота рендера</param>
        /// <returns>Рендер или null в случае ошибки</returns>
        public Texture2D GetRenderFromCache(string key, int width, int height)
        {
            // Width and height are part of the name, so a request with another size does not find
            // the entry.
            string filename = GetCacheFileName(key, width, height);

            try
            {
                if (File.Exists(filename))
                {
                    var result = new Texture2D(width, height, TextureFormat.ARGB32, false);
                    // LoadImage resizes the texture to the PNG's dimensions, and true marks it
                    // non-readable afterward.
                    result.LoadImage(File.ReadAllBytes(filename), true);
                    return result;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        ///     Сохраняет рендер в кэш
        /// </summary>
        /// <param name="key">Ключ/Хеш рендера</param>
        /// <param name="render">Данные рендера</param>
        public void SaveRenderToCache(string key, RenderTexture render)
        {
            if (render == null || !render.IsCreated() || string.IsNullOrEmpty(key))
            {
                return;
            }

    		var filename = GetCacheFileName(key, render.width, render.height);
    		Texture2D texture = null;
    	    
            try
            {
                //  https://answers.unity3d.com/questions/22954/how-to-save-a-picture-take-screenshot-from-a-camer.html
                RenderTexture.active = render;
                // ReadPixels copies from the active render texture, which is why active is set
                // before the copy and cleared after it.
                texture = new Texture2D(render.width, render.height, TextureFormat.ARGB32, false);
                texture.ReadPixels(new Rect(0, 0, render.width, render.height), 0, 0);
                RenderTexture.active = null;
                var bytes = texture.EncodeToPNG();
                if (bytes == null || bytes.Length == 0)
                {
                    return;
                }
                File.WriteAllBytes(filename, bytes);
                _cacheRecordsCount++;
    	        // Trimming runs after the count is raised, so the write that reaches the limit
    	        // triggers it.
    	        VipeLeastRecentUsed();

                return;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path, including the early returns, so the temporary texture is
                // destroyed.
                if (texture != null)
                {
                    UnityEngine.Object.Destroy(texture);
                }
            }
            
    		try
    		{
                // Reached only after an exception, so a file that may be partly written is
                // deleted.
                if (File.Exists(filename))
    			{
    				File.Delete(filename);
    			}
    		}
    		catch (Exception)
    		{
    		}
        }

    	private int GetCacheRecordsCount()
    	{
    		var dir = new DirectoryInfo(ImageCacheFolder);
            var res = dir.GetFiles();
    		return res.Length;
    	}

    	/// <summary>
    	/// Проверяет размер кэша и в случае его превышения спиливает лишние записи
    	/// </summary>
    	private void VipeLeastRecentUsed()
    	{
    		ImageCacheProperties prop = ApplicationContext.QualityService.GetQualityProperties<ImageCacheProperties>();
    		// With MaxCacheSize 100 and MinCacheSize 50, the hundredth record sorts files
    		// newest-accessed first, keeps 50, deletes the rest and sets the count to 50.
    		if (_cacheRecordsCount >= prop.MaxCacheSize)
    		{
    			var dir = new DirectoryInfo(ImageCacheFolder);
    			var files = dir.GetFiles();
    			var leastUsed = files.OrderByDescending(file => file.LastAccessTime).Skip(prop.MinCacheSize);
    			foreach (var fileInfo in leastUsed)
    			{
    				fileInfo.Delete();
    			}
    			_cacheRecordsCount = prop.MinCacheSize;
    		}
    	}

    	/// <summary>
    	/// Генерация имени файла, в котором будет храниться запись кэша рендера
    	/// </summary>
    	private string GetCacheFileName(string key, int width, int height)
    	{
    		// Including gameVersion means files written under another game version are never
    		// matched.
    		var hash = MechHashUtils.GetHash(string.Format("{0}{1}{2}{3}", key, NetworkManager.instance.gameVersion, width, height));
    		return string.Format("{0}/{1}", ImageCacheFolder, hash);
    	}
    }
}
