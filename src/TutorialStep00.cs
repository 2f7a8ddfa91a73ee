/*
 * Empty state that Tutorial uses as its initial state before the first step is chosen.
 */
using UnityEngine;

using ByTheTale.StateMachine;

public class TutorialStep00 : State
{
}
