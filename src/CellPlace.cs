/*
 * Slot component pointing to the Cell placed in it; Cell swaps these references when cells trade
 * slots.
 */
using UnityEngine;

public class CellPlace : MonoBehaviour
{
    public Cell cell;

}
