/*
 * Draws one row of leader training info, made of a title label and a description label, each
 * colored by whether that training is complete. The overload that takes a
 * LeaderTrainingInfoProperty builds both strings and passes them to the string overload, which
 * sets the text and colors together. UpdateUI_Title and UpdateUI_Desc each change one label and
 * leave the other as it was.
 */
using UnityEngine;

namespace LeaderTraining
{
    public class TrainingInfoItem : MonoBehaviour
    {
        [SerializeField]
        private Color completeDescColor = Color.white;

        [SerializeField]
        private Color incompleteDescColor = Color.gray;

        /// <summary>
        /// Channel values are written on a 0–255 scale and divided by 255 because Unity's Color
        /// takes 0–1 floats. Any value set in the Inspector replaces this default.
        /// </summary>
        [SerializeField]
        private Color completeTitleColor = new Color(255f / 255f, 170f / 255f, 39f / 255f);

        [SerializeField]
        private Color incompleteTitleColor = Color.gray;

        [SerializeField]
        private UILabel labelTitle;

        [SerializeField]
        private UILabel labelDesc;

        public void UpdateUI(LeaderTrainingInfoProperty trainingInfoProperty, bool isComplete)
        {
            string title = string.Empty;

            // The last two digits of TRAINING_ID pick the title form. With ID 1012, 1012 % 100
            // gives 12, which is at least 10, so the foil format gets only the title text. With ID
            // 1003 the result is 3, so the numbered format gets TRAINING_NUM as {0} and the title
            // as {1}.
            if (trainingInfoProperty.TRAINING_ID % 100 >= 10)
            {
                title = string.Format(StringTable.Get("TRAINING_TITLE_FOIL"), StringTable.Get(trainingInfoProperty.TRAINING_TITLE));
            }
            else
            {
                title = string.Format(StringTable.Get("TRAINING_TITLE"), trainingInfoProperty.TRAINING_NUM, StringTable.Get(trainingInfoProperty.TRAINING_TITLE));
            }

            // The completion flag is also handed to the description builder, so its use is not
            // limited to colors.
            string desc = Description.GetTrainingDesc(trainingInfoProperty.TRAINING_DESC, trainingInfoProperty.TRAINING_ID, trainingInfoProperty.TRAINING_1, trainingInfoProperty.TRAINING_F, isComplete);

            UpdateUI(title, desc, isComplete);
        }

        public void UpdateUI(string title, string desc, bool isComplete)
        {
            // An incomplete row falls back to the gray defaults unless the Inspector sets other
            // colors.
            labelTitle.color = ((!isComplete) ? incompleteTitleColor : completeTitleColor);
            labelTitle.text = title;
            labelDesc.color = ((!isComplete) ? incompleteDescColor : completeDescColor);
            labelDesc.text = desc;
        }

        /// <summary>
        /// Only the title changes here, and the description keeps its current text and color.
        /// </summary>
        public void UpdateUI_Title(string title, bool isComplete)
        {
            labelTitle.color = ((!isComplete) ? incompleteTitleColor : completeTitleColor);
            labelTitle.text = title;
        }

        public void UpdateUI_Desc(string desc, bool isComplete)
        {
            labelDesc.color = ((!isComplete) ? incompleteDescColor : completeDescColor);
            labelDesc.text = desc;
        }
    }
}
