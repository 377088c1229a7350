/*
 * Describes one tutorial step: an optional message, voice clip, wait time, setup callback, ending
 * key or keys, repeat flag and a check that keeps the step alive. The constructors chain so that
 * each adds fields to a simpler one. The message is formatted once, when the step is built.
 */
using UnityEngine;

public class TutorialStep {
    public delegate bool TutorialStepCheckContinue();
    public delegate void TutorialStepInitMethod();

    /// <summary>
    /// Only InitMethod can be changed after construction. Every other field is set by a constructor
    /// and is read-only.
    /// </summary>
    private TutorialStepInitMethod initMethod;
    private KeyCode? keyCode;
    private KeyCode? alternativeKeyCode;
    /// <summary>
    /// A value of -1 is treated by GetWaitTime as a request to align the wait with the music.
    /// </summary>
    private float waitTime;
    private bool doRepeat;
    private string message;
    private AudioSource audioSource;
    private TutorialStepCheckContinue checkRoutine;

    public TutorialStepInitMethod InitMethod
    {
        get { return initMethod; }
        set { initMethod = value; }
    }

    public KeyCode? KeyCode
    {
        get { return keyCode; }
    }

    public KeyCode? AlternativeKeyCode
    {
        get { return alternativeKeyCode; }
    }

    public float WaitTime
    {
        get { return waitTime; }
    }

    public bool DoRepeat
    {
        get { return doRepeat; }
    }

    public string Message
    {
        get { return message; }
    }

    public AudioSource AudioSource
    {
        get { return audioSource; }
    }

    public TutorialStepCheckContinue CheckRoutine
    {
        get { return checkRoutine; }
    }

    public TutorialStep(float waitTime)
    {
        this.waitTime = waitTime;
    }

    public TutorialStep(float waitTime, string message, params object[] msgPars)
        : this(waitTime)
    {
        // If the message is null it stays null, and the step then shows no text.
        if (message != null)
        {
            this.message = string.Format(message, msgPars);
        }
    }

    public TutorialStep(float waitTime, AudioSource audioSource, string message, params object[] msgPars)
        : this(waitTime, message, msgPars)
    {
        this.audioSource = audioSource;
    }

    /// <summary>
    /// doRepeat is taken as given here. Without it and without a key, a step runs one pass and then
    /// ends.
    /// </summary>
    public TutorialStep(
        float waitTime, 
        TutorialStepInitMethod initMethod, 
        TutorialStepCheckContinue checkRoutine, 
        bool doRepeat, 
        string message, 
        params object[] msgPars)
        : this(waitTime, message, msgPars)
    {
        this.initMethod = initMethod;
        this.checkRoutine = checkRoutine;
        this.doRepeat = doRepeat;
    }

    /// <summary>
    /// Any constructor that takes a key sets doRepeat, so a key step repeats until its key is
    /// pressed. This happens even when the key passed is null.
    /// </summary>
    public TutorialStep(float waitTime, KeyCode? keyCode, string message, params object[] msgPars) 
        : this(waitTime, message, msgPars)
    {
        this.keyCode = keyCode;
        doRepeat = true;
    }

    public TutorialStep(float waitTime, KeyCode keyCode, TutorialStepInitMethod initMethod, string message, params object[] msgPars)
        : this(waitTime, keyCode, message, msgPars)
    {
        this.initMethod = initMethod;
        doRepeat = true;
    }

    public TutorialStep(float waitTime, KeyCode? keyCode, KeyCode? alternativeKeyCode, string message, params object[] msgPars)
        : this(waitTime, keyCode, message, msgPars)
    {
        this.alternativeKeyCode = alternativeKeyCode;
        doRepeat = true;
    }
}
