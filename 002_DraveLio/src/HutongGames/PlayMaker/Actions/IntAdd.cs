/*
 * Adds add to an integer variable once on entry, or once per frame while everyFrame keeps the
 * action running.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Math)]
	[Tooltip("Adds a value to an Integer Variable.")]
	public class IntAdd : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmInt intVariable;
		
		[RequiredField]
		public FsmInt add;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			intVariable = null;
			add = null;
			everyFrame = false;
		}

        public override void OnEnter()
        {      
			// With a value of 5 and add 2, the variable becomes 7 on entry and 9 after the next
			// frame; int overflow wraps in the default unchecked context.
			intVariable.Value += add.Value;
            
			if (!everyFrame)
				Finish();
		}
		
        public override void OnUpdate()
        {
			intVariable.Value += add.Value;
		}

	}
}
