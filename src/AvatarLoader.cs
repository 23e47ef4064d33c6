    /*
     * Fetches avatar images by URL and reports each result through OnAvatarLoaded, together with
     * the id it was asked for. LoadAvatar starts a coroutine that first looks for a cached PNG
     * under the persistent data folder. If none is found and the device is online, it downloads
     * the image and can write it to that cache. A null texture in the event means no image:
     * offline, failed, or waited too long. GIF URLs end the coroutine without raising the event.
     */
    using System;
    using System.Collections;
    using System.IO;
    using UnityEngine;

    public class AvatarLoader : MonoBehaviour
    {
        public event Action<LoadedAvatarData> OnAvatarLoaded;


        private IEnumerator LoadAvatarIEnumerator(string avatarUrl, string id, bool write)
        {
            if (IsGif(avatarUrl))
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();

            SocialWorker sw = AppController.GetInstance().SocialWorker;
            string prefix = sw.GetCurrentType().ToString();
            // The cache name combines the social type's enum name with the id, so the same id
            // under different networks is cached separately.
            string path = Application.persistentDataPath + "/avatars/" + prefix + id + ".png";

            if (!Directory.Exists(Application.persistentDataPath + "/avatars"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/avatars");
            }
            if (File.Exists(path))
            {
                byte[] cachedBytes;
                using (FileStream file = new FileStream(path, FileMode.Open))
                {
                    cachedBytes = new byte[file.Length];
                    file.Read(cachedBytes, 0, (int) file.Length);
                }
                // The size is a placeholder; LoadImage resizes the texture to the decoded image.
                Texture2D cachedTexture = new Texture2D(100, 100, TextureFormat.RGBA32, false);
                cachedTexture.LoadImage(cachedBytes);
                FireOnAvatarLoadedEvent(cachedTexture, id);
                yield break;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                FireOnAvatarLoadedEvent(null, id);
                yield break;
            }
            WWW www = new WWW(avatarUrl);
            float timer = 0;

            // Polls once per second, for up to 15 seconds, instead of blocking on the request.
            while ((timer < 15) && (!www.isDone))
            {
                yield return new WaitForSeconds(1);
                timer += 1;
            }
            if (timer >= 15)
            {
                FireOnAvatarLoadedEvent(null, id);
                yield break;
            }

            Texture2D texture = www.texture;
            if ((string.IsNullOrEmpty(www.error)) && (texture != null))
            {
                // Only callers passing write get the download cached; other callers download again
                // next time.
                if (write)
                {
                    byte[] pngBytes = texture.EncodeToPNG();
                    using (FileStream file = new FileStream(path, FileMode.Create))
                    {
                        file.Write(pngBytes, 0, pngBytes.Length);
                    }
                }
                FireOnAvatarLoadedEvent(texture, id);

            }
            else
            {
                FireOnAvatarLoadedEvent(null, id);
            }
        }

        public void LoadAvatar(string avatarUrl, string id, bool write)
        {
            StartCoroutine(LoadAvatarIEnumerator(avatarUrl, id, write));
        }

        /// <summary>
        /// Raises nothing when no handler is subscribed, so the result is then lost.
        /// </summary>
        private void FireOnAvatarLoadedEvent(Texture2D texture, string id)
        {
            if (OnAvatarLoaded != null)
            {
                LoadedAvatarData data = new LoadedAvatarData
                {
                    Texture = texture,
                    Id = id
                };

                OnAvatarLoaded(data);
            }
        }

        public static bool IsGif(string url)
        {
            // URLs shorter than 4 characters are not GIFs; the check is case sensitive.
            string extension = url.Length < 4 ? url : url.Substring(url.Length - 4, 4);
            if (extension == ".gif")
                return true;
            return false;
        }
    }

    public class LoadedAvatarData
    {
        public Texture2D Texture;
        public string Id;
    }
