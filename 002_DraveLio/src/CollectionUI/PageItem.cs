/*
 * One collection page. It keeps a CollectionProperty and loads the page's picture prefab in a
 * coroutine. When bundles are enabled it first downloads the bundle, showing a downloading
 * indicator, and it shows a failed indicator if the asset does not load. Select and Deselect
 * record the card id even before the picture exists, and the loader applies it once the picture
 * arrives.
 */
using System.Collections;
using UnityEngine;

namespace CollectionUI
{
    public class PageItem : MonoBehaviour
    {
        CollectionProperty data;
        UISprite indicator;
        PictureItem pictureItem;
        int selectedCardId;
        Coroutine createPictureCoroutine;

        public void UpdateUI(CollectionProperty _data)
        {
            // This compares by reference, so passing the same property object keeps the current
            // picture. The selection is reset to 0 either way.
            var bChanged = _data != data;

            data = _data;
            selectedCardId = 0;

            if (bChanged)
            {
                if (pictureItem != null)
                {
                    Destroy(pictureItem.gameObject);
                    pictureItem = null;
                }

                // The previous load is stopped so that an older coroutine cannot attach its
                // picture after a newer one starts.
                if (createPictureCoroutine != null)
                    StopCoroutine(createPictureCoroutine);

                createPictureCoroutine = StartCoroutine(CreatePictureAsync());
            }
        }

        public int GetId()
        {
            return data.MISSION_GROUP_ID;
        }

        public string GetTitle()
        {
            return StringTable.Get(data.LOCAL_KEY_TITLE);
        }

        public string GetDesc()
        {
            return StringTable.Get(data.LOCAL_KEY_DESC);
        }

        public void Deselect()
        {
            selectedCardId = 0;

            // The id is stored before this check, so a selection or deselection made during
            // loading still reaches the picture when it is created. Complete has no such memory
            // and is dropped until the picture exists.
            if (pictureItem == null)
                return;

            pictureItem.Deselect();
        }

        public void Select(int _cardId)
        {
            selectedCardId = _cardId;

            if (pictureItem == null)
                return;

            pictureItem.Select(selectedCardId);
        }

        public void Complete(int _cardId)
        {
            if (pictureItem == null)
                return;

            pictureItem.Complete(_cardId);
        }

        /// <summary>
        /// The new indicator is placed as a child at the page origin and replaces the indicator
        /// field.
        /// </summary>
        void AttachIndicator(UISprite _prefab)
        {
            indicator = ResourceManager.Instantiate(_prefab);
            indicator.transform.parent = transform;
            indicator.transform.localScale = Vector3.one;
            indicator.transform.localPosition = Vector3.zero;
        }

        IEnumerator CreatePictureAsync()
        {
            // The same relative path is both the load key and part of the bundle name. For
            // example, IMG_NAME "abc" gives "character_gallery/abc.prefab" and the bundle
            // "assets/_bundle/gameresource/character_gallery/abc.prefab.unity3d".
            var file = string.Format("character_gallery/{0}.prefab", data.IMG_NAME);

            if (indicator != null)
            {
                Destroy(indicator.gameObject);
            }

            if (MainSystem.config.IsBundleEnabled == true)
            {
                var downloading = ResourceManager.Load<UISprite>("UI/Downloader/Downloading.prefab", false);

                AttachIndicator(downloading);

                var downloadOperation = BundleManager.DownloadBundle(string.Format("assets/_bundle/gameresource/{0}.unity3d", file));

                // The coroutine polls once per frame until the download reports it is done.
                while (downloadOperation.IsDone == false)
                {
                    yield return null;
                }

                BundleManager.ProceessUnzipBundle(downloadOperation);
            }

            // The downloading indicator is removed before the asset load starts.
            if (indicator != null)
            {
                Destroy(indicator.gameObject);
            }

            //-----------------------------------------------------------------
            //? 콜렉션 이미지.
            //-----------------------------------------------------------------
            var output = new ResourceManager.AsyncResource();
            var loading = ResourceManager.LoadAsync<GameObject>(file, output, false, true);

            // The async load enumerator is driven by hand, yielding a frame per step, and the
            // loaded asset lands in output.asset.
            while (loading.MoveNext())
            {
                yield return null;
            }

            var pic = output.asset as GameObject;

            if (pic != null)
            {
                var parent = ResourceManager.Instantiate(pic);

                pictureItem = parent.GetComponent<PictureItem>();
                pictureItem.transform.parent = transform;
                pictureItem.transform.localPosition = Vector3.zero;
                pictureItem.transform.localScale = Vector3.one;

                //-----------------------------------------------------------------
                //? 이미지 내 레이어.
                //-----------------------------------------------------------------
                pictureItem.UpdateUI(data.MISSION_GROUP_ID);
                // This applies the selection recorded while loading, or 0 if nothing was selected.
                pictureItem.Select(selectedCardId);
            }
            else
            {
                // The failed indicator is used when the asset is missing or is not a GameObject.
                var loadFailed = ResourceManager.Load<UISprite>("UI/Downloader/Failed.prefab", false);

                AttachIndicator(loadFailed);
            }
        }
    }
}
