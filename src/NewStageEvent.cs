/*
 * Declares a serializable UnityEvent with one int argument, inspector-assignable.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class NewStageEvent : UnityEngine.Events.UnityEvent<int>
{

}
