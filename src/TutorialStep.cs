using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of a tutorial step list: a message shown for WaitTime seconds, optionally waiting for a
/// key or a check, with a method run when the step starts.
/// </summary>
public class TutorialStep
{
	/// <summary>Runs when the step starts.</summary>
	public delegate void TutorialStepInitMethod();

	/// <summary>While this returns true, the step holds.</summary>
	public delegate bool TutorialStepCheckContinue();

	/// <summary>Seconds the step is shown; -1 waits for the next music cycle.</summary>
	public float WaitTime;
	public KeyCode? KeyCode;
	public KeyCode? AlternativeKeyCode;
	public TutorialStepCheckContinue CheckRoutine;
	public bool DoRepeat;
	/// <summary>Voice played when the step starts.</summary>
	public AudioSource AudioSource;
	public bool DoReset;
	public Func<IEnumerator> ResetRoutine;
	public List<TutorialStep> SubSteps;
	/// <summary>The formatted text; null shows nothing and does not wait.</summary>
	public string Message;

	public TutorialStepInitMethod InitMethod { get; set; }
	public bool Skipped { get; set; }

	/// <summary>The same text as Message.</summary>
	public string Text
	{
		get { return Message; }
		set { Message = value; }
	}

	/// <summary>A pause without text.</summary>
	public TutorialStep(float waitTime)
	{
		WaitTime = waitTime;
		Message = "";
	}

	public TutorialStep(float waitTime, string format, params object[] args)
	{
		WaitTime = waitTime;
		Message = string.Format(format, args);
	}

	public TutorialStep(float waitTime, KeyCode keyCode, string format, params object[] args) : this(waitTime, format, args)
	{
		KeyCode = keyCode;
	}

	public TutorialStep(float waitTime, KeyCode keyCode, KeyCode alternativeKeyCode, string message) : this(waitTime, keyCode, message)
	{
		AlternativeKeyCode = alternativeKeyCode;
	}

	public TutorialStep(float waitTime, KeyCode keyCode, TutorialStepInitMethod initMethod, string format, params object[] args) : this(waitTime, keyCode, format, args)
	{
		InitMethod = initMethod;
	}

	/// <summary>A step without text: it only runs initMethod and holds on checkRoutine.</summary>
	public TutorialStep(float waitTime, TutorialStepInitMethod initMethod, TutorialStepCheckContinue checkRoutine, bool doRepeat)
	{
		WaitTime = waitTime;
		InitMethod = initMethod;
		CheckRoutine = checkRoutine;
		DoRepeat = doRepeat;
	}

	public TutorialStep(float waitTime, TutorialStepInitMethod initMethod, TutorialStepCheckContinue checkRoutine, bool doRepeat, string format, params object[] args) : this(waitTime, initMethod, checkRoutine, doRepeat)
	{
		Message = string.Format(format, args);
	}

	public TutorialStep(float waitTime, AudioSource audioSource, string format, params object[] args) : this(waitTime, format, args)
	{
		AudioSource = audioSource;
	}
}
