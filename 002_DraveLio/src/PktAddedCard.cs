/*
 * A card id paired with how many copies of that card were added.
 */
using UnityEngine;

public class PktAddedCard
{
    public int card_id;
    public int added_count;
}
