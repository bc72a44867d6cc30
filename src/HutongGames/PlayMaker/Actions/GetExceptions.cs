/*
 * Counts how many times each whole number appears among the Int variables that are set, and looks
 * for a number that occurs exactly searchCount times. When searchValue is set, the number must
 * also equal it. On the first such number the action stores it and sends groupEvent. The check
 * runs once on entry, or every frame when everyFrame is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Dynamic;
using Parse;
using Dollhouse.Core;

namespace HutongGames.PlayMaker.Actions
{
	
	[ActionCategory(">> Dollhouse Logics <<")]
	[Tooltip("Tests if all the given Bool Variables are True.")]
	public class GetExceptions : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The Int variables to check.")]
		public FsmInt[] intVariables;

		[Tooltip("Event to send if all the Int variables are equal")]
		public FsmEvent groupEvent;



		
		[UIHint(UIHint.Variable)]
		public FsmInt storedValue;

		public int searchCount;

		public FsmInt searchValue;
		
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;
		
		public override void Reset()
		{
			intVariables = null;
			intVariables = null;
			storedValue = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
			
			Compare();
			
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{

			Compare();
			
		}
		
		private void Compare()
		{

			var result = new Dictionary<Int32, Int32>();

			for (int i = 0; i < intVariables.Length; i++)
			{
				// Variables marked as none add nothing to any count; for example, values 2, 5, 2,
				// 7 give counts 2→2, 5→1 and 7→1.
				if (intVariables[i].IsNone)
					continue;
				
				if (result.ContainsKey(intVariables[i].Value))
					result[intVariables[i].Value]++;
				else
				{
					result.Add(intVariables[i].Value,1);
				}

			}



			foreach(var item in result)
			{
				
				Debug.Log(item.Key);
				Debug.Log(item.Value);


				// Every count starts at one, so a searchCount of zero or less never matches.
				// Because of the break, only the first matching entry the dictionary yields is
				// stored and signalled.
				if (item.Value == searchCount)
				{
					if (!searchValue.IsNone)
					{
						if (item.Key != searchValue.Value)
							continue;
					}


					if (!storedValue.IsNone)
						storedValue.Value = item.Key;
					
					Fsm.Event(groupEvent);
					
					break;
				}


			}
			
		}

	}
}
