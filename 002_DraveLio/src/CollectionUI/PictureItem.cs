/*
 * A collection picture whose direct children are named by card id and contain LayerItems. Awake
 * initializes every LayerItem against this transform, and LateUpdate repositions them each frame
 * around the pivot that UpdateUI fetches. UpdateUI builds a card table for the collection and
 * shows the finished cards. A card counts as finished when its gallery mission is in the Receive
 * state. Select, Deselect and Complete switch card visibility and start layer animations.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CollectionUI
{
    public class PictureItem : MonoBehaviour
    {
        LayerItem[] layerList;
        Transform layerPivot;
        Dictionary<int, CollectionCardProperty> collectionCardPropTable = new Dictionary<int, CollectionCardProperty>();
        int selectedCardId;

        void Awake()
        {
            // Inactive layers are included so that hidden cards are initialized too, because cards
            // are switched on and off later.
            layerList = GetComponentsInChildren<LayerItem>(true);

            for (var i = 0; i < layerList.Length; ++i)
                layerList[i].Init(transform);
        }

        void LateUpdate()
        {
            UpdateLayer();
        }

        public void UpdateUI(int _collectionId)
        {
            layerPivot = MainSystem.ui.Get<Collection>().GetCollectionResource().layerPivot;
            collectionCardPropTable.Clear();

            var cardList = GameBridge.GetCollectionCardList(_collectionId);

            for (var i = 0; i < cardList.Count; ++i)
            {
                var cardProp = cardList[i];
                // Dictionary.Add throws if the list repeats a CARD_ID.
                collectionCardPropTable.Add(cardProp.CARD_ID, cardProp);

                // Transform.Find with the id as a plain name searches direct children only. For
                // example, card 1203 looks for a child named "1203".
                var target = Get(cardProp.CARD_ID);
                var isFinished = IsFinished(cardProp.CARD_ID);

                if (target == null)
                    continue;

                target.gameObject.SetActive(isFinished);

                if (isFinished)
                {
                    Play(target, LayerStateEnum.FINISH);
                }
            }
        }

        public void UpdateLayer()
        {
            // Until UpdateUI has set a pivot, the layers are not moved.
            if (layerPivot == null)
                return;

            for (var i = 0; i < layerList.Length; ++i)
            {
                layerList[i].UpdateLayer(transform, layerPivot);
            }
        }

        bool IsFinished(int _cardId)
        {
            CollectionCardProperty cardProp;

            // Cards missing from the table count as unfinished.
            if (collectionCardPropTable.TryGetValue(_cardId, out cardProp) == false)
                return false;

            var mission = MainSystem.mission.GetCharacterGallery(cardProp.CHARACTER_MISSION_ID);

            return mission != null && mission.CurrentMissionState == Mission.MissionState.Receive;
        }

        public Transform Get(int _cardId)
        {
            return transform.Find(string.Format("{0}", _cardId));
        }

        public void Deselect()
        {
            if (selectedCardId == 0)
                return;

            var target = Get(selectedCardId);
            var isFinished = IsFinished(selectedCardId);

            // A deselected card stays visible only if it is finished.
            selectedCardId = 0;

            if (target == null)
                return;

            target.gameObject.SetActive(isFinished);
        }

        public void Select(int _cardId)
        {
            selectedCardId = _cardId;

            var target = Get(selectedCardId);
            var isFinished = IsFinished(selectedCardId);

            if (target == null)
                return;

            // The selected card is always shown, and it plays PROGRESS only when unfinished, so a
            // finished card keeps its finish look.
            target.gameObject.SetActive(true);

            if (isFinished == false)
            {
                Play(target, LayerStateEnum.PROGRESS);
            }
        }

        public void Complete(int _cardId)
        {
            var target = Get(_cardId);
            var isFinished = IsFinished(_cardId);

            if (target == null)
                return;

            // A card that is not yet finished is hidden. A finished card plays the COMPLETE
            // animation.
            target.gameObject.SetActive(isFinished);

            if (isFinished)
            {
                Play(target, LayerStateEnum.COMPLETE);
            }
        }

        public void Play(Transform _target, LayerStateEnum _state)
        {
            if (_target == null)
                return;

            // This collects only the active LayerItems, which is why callers activate the target
            // before calling Play.
            var layerItemList = _target.GetComponentsInChildren<LayerItem>();

            foreach (var layerItem in layerItemList)
                layerItem.Play(_state);

            var length = layerItemList.Length;

            // The completion sound plays once per call, not once per layer, and only if the target
            // has layers.
            if (length > 0 && _state == LayerStateEnum.COMPLETE)
            {
                AudioManager.PlaySFX2D(MainSystem.ui.Get<Collection>().GetCollectionResource().completeAudioClip, AudioLoopType.NonLoop);
            }
        }
    }
}
