/*
 * Renders one training node. Its icon, title and complete, available or impossible markers are
 * derived from the user's completed trainings and the card's level, and a completion effect is
 * spawned under each complete marker. Selection state is kept locally and reapplied by re-running
 * UpdateUI with the stored arguments, so UpdateUI must be called before Select or Deselect.
 * OnSelect only raises OnSelected with the training id; the listener decides what gets selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LeaderTraining
{
    public class LeaderTrainingItem : MonoBehaviour
    {
        [SerializeField]
        public BoxCollider2D iconCollider;
        [SerializeField]
        GameObject selected;
        [SerializeField]
        GameObject unselected;
        [SerializeField]
        List<GameObject> dimmed;

        [SerializeField]
        List<UISprite> sprTrainingIcon;
        [SerializeField]
        List<UILabel> labelTrainingName;

        [SerializeField]
        List<GameObject> complete;
        [SerializeField]
        List<GameObject> available;
        [SerializeField]
        List<GameObject> impossible;

        /// <summary>
        /// Holds the spawned completion effects, one per complete-marker index. Entries are kept
        /// across UpdateUI calls, so repeated refreshes do not spawn duplicates.
        /// </summary>
        List<GameObject> effect = new List<GameObject>();

        bool isSelected;

        public event Action<int> OnSelected;

        public LeaderTrainingProperty leaderTrainingProperty;
        public LeaderTrainingInfoProperty leaderTrainingInfoProperty;
        CardData cardData;
        bool isCardBook;

        public void UpdateUI(CardData cardData, LeaderTrainingProperty leaderTrainingProperty, bool isCardBook)
        {
            this.cardData = cardData;
            this.isCardBook = isCardBook;

            this.leaderTrainingProperty = leaderTrainingProperty;
            leaderTrainingInfoProperty = GameBridge.GetLeaderTrainingInfoProperty((int)leaderTrainingProperty.TRAINING_ID);

            // Computes the previous training id in the same hundred. 1203 gives 1200 + 2 = 1202,
            // while 1201 gives 1200, whose last two digits are 0, meaning there is no
            // prerequisite.
            int preTrainingId = ((int)leaderTrainingProperty.TRAINING_ID / 100 * 100) + (((int)leaderTrainingProperty.TRAINING_ID % 100) - 1);

            bool isComplete = MainSystem.user.LeaderTrainingCompleteData.Contains((int)leaderTrainingProperty.TRAINING_ID);
            // A node is available when the card level (0 when there is no card) reaches
            // REQ_CARD_LV and the prerequisite, if any, is complete.
            bool isAvailable = (cardData == null ? 0 : cardData.GetLevel()) >= (int)leaderTrainingProperty.REQ_CARD_LV && (preTrainingId % 100 <= 0 || MainSystem.user.LeaderTrainingCompleteData.Contains(preTrainingId));

            // In card book mode every node is shown as available and none as complete.
            if (isCardBook)
            {
                isComplete = false;
                isAvailable = true;
            }

            selected.SetActive(isSelected);
            unselected.SetActive(!isSelected);

            for (int i = 0, count = sprTrainingIcon.Count; i < count; ++i)
            {
                // The icon sprite name is TRAINING_ICON plus _ON when complete and _OFF otherwise.
                sprTrainingIcon[i].spriteName = leaderTrainingInfoProperty.TRAINING_ICON + (!isComplete ? "_OFF" : "_ON");
            }

            for (int i = 0, count = labelTrainingName.Count; i < count; ++i)
            {
                labelTrainingName[i].text = StringTable.Get(leaderTrainingInfoProperty.TRAINING_TITLE);
            }
            for (int i = 0, count = complete.Count; i < count; i++)
            {
                complete[i].SetActive(isComplete);
            }

            for (int i = 0, count = available.Count; i < count; i++)
            {
                available[i].SetActive(!isComplete && isAvailable);
            }

            for (int i = 0, count = impossible.Count; i < count; i++)
            {
                impossible[i].SetActive(!isComplete && !isAvailable);
            }

            for (int i = 0, count = dimmed.Count; i < count; i++)
            {
                dimmed[i].SetActive(!isComplete && !isAvailable);
            }

            if (!isComplete)
                return;

            for (int i = 0, count = complete.Count; i < count; i++)
            {
                // Only indexes without an effect yet get one, loaded from the prefab named after
                // the icon plus _ON and initialized with the marker's child sprite.
                if (i >= effect.Count)
                {
                    GameObject obj = ResourceManager.Instantiate(ResourceManager.Load("FX/FxPrefabs/UIFx/Ability_Icon_FX/" + leaderTrainingInfoProperty.TRAINING_ICON + "_ON.prefab", false), complete[i].transform);
                    obj.GetComponent<UiParticleRenderQueue>().Init(complete[i].GetComponentInChildren<UISprite>());
                    effect.Add(obj);
                }
            }
        }

        public void OnSelect()
        {
            if (OnSelected != null)
                OnSelected((int)leaderTrainingProperty.TRAINING_ID);
        }

        /// <summary>
        /// Select and Deselect redraw using the arguments stored by the last UpdateUI.
        /// </summary>
        public void Select()
        {
            isSelected = true;
            UpdateUI(cardData, leaderTrainingProperty, isCardBook);
        }

        public void Deselect()
        {
            isSelected = false;
            UpdateUI(cardData, leaderTrainingProperty, isCardBook);
        }
    }
}
