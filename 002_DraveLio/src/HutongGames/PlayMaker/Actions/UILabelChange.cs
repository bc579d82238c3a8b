/*
 * Fills each listed UILabel with text looked up from the string table by the key at the same
 * index, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("UILabel Change")]
	public class UILabelChange : FsmStateAction
	{
        public UILabel[] labels;
        public string[] stringKeys;

		public override void Reset()
		{
			base.Reset();
		}

	    public override void OnEnter()
	    {
            // stringKeys must have at least as many entries as labels: labels[i] takes its text
            // from stringKeys[i].
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].text = StringTable.Get(stringKeys[i]);    
            }
            
			Finish();
		}

        public override void OnExit()
		{
		}
	}
}
