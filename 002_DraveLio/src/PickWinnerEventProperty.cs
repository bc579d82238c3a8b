/*
 * Event table row keyed by EVENT_ID through GetKey. The entry and reward fields are plain integers
 * that are not checked here.
 */
using UnityEngine;

public class PickWinnerEventProperty : IProperty<int> {
    //Key
    public int EVENT_ID;

    //Value
    public int TYPE;
    public int ON_OFF;
    public int ENTRY_GRADE;
    public int ENTRY_COUNT;
    public int REWARD_SUCCESS_GRADE;
    public int REWARD_SUCCESS_COUNT;
    public int REWARD_FAIL_COUNT;

    public int GetKey() {
        return EVENT_ID;
    }
}
