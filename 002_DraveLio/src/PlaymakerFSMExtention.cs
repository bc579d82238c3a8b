/*
 * Gives PlayMaker FSMs a stack of state names and, per state name, stacks of integers. All of them
 * are held in static fields shared by every FSM, and the fsm argument is not read. Pop methods
 * return an empty string or 0 when nothing is stored, rather than throwing.
 */
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public static class PlaymakerFSMExtention
{
    public static Stack<string> stateNameStack = new Stack<string>();
    /// <summary>
    /// Keyed by state name; each key gets its own stack on the first push.
    /// </summary>
    public static Dictionary<string, Stack<int>> dicIntegerValuesStack = new Dictionary<string, Stack<int>>();

    public static void ClearAllSystemValues(this PlayMakerFSM fsm)
    {
        foreach (var item in dicIntegerValuesStack)
        {
            item.Value.Clear();
        }

        // Each stack is emptied before the dictionary itself is cleared, so stacks still
        // referenced elsewhere are left empty too.
        dicIntegerValuesStack.Clear();

        stateNameStack.Clear();
    }

    public static void PushStateNameStack(this PlayMakerFSM fsm, string stateName)
    {
        stateNameStack.Push(stateName);
    }

    public static string PopStateNameStack(this PlayMakerFSM fsm)
    {
        string result = string.Empty;

        if (stateNameStack != null && stateNameStack.Count > 0)
        {
            result = stateNameStack.Pop();
        }

        return result;
    }

    public static int PopValuesStack(this PlayMakerFSM fsm, string stateName)
    {
        int result = 0;

        if (dicIntegerValuesStack != null && dicIntegerValuesStack.ContainsKey(stateName)
           && dicIntegerValuesStack[stateName].Count > 0)
        {
            result = dicIntegerValuesStack[stateName].Pop();
        }

        return result;
    }

    public static void PushValuesStack(this PlayMakerFSM fsm, string stateName, int value)
    {
        if (!dicIntegerValuesStack.ContainsKey(stateName))
        {
            dicIntegerValuesStack.Add(stateName, new Stack<int>());
        }

        dicIntegerValuesStack[stateName].Push(value);
    }

    public static void ClearValuesStack(this PlayMakerFSM fsm, string stateName)
    {
        if (dicIntegerValuesStack.ContainsKey(stateName))
        {
            dicIntegerValuesStack[stateName].Clear();
            // Removes the key as well, so the next push creates a fresh stack.
            dicIntegerValuesStack.Remove(stateName);
        }
    }

    public static PlayMakerFSM PLAY_MAKER_FSM(this FsmStateAction stateAction)
    {
        if (stateAction.Owner == null)
        {
            return null;
        }

        // Returns null when the action has no owner, or presumably when the owner has no
        // PlayMakerFSM component.
        return stateAction.Owner.GetComponent<PlayMakerFSM>();
    }
}
