/*
 * Tutorial subclass with no members of its own, so it behaves as Tutorial.
 */
using UnityEngine;

using ByTheTale.StateMachine;

public class TutorialLandscape : Tutorial
{
}
