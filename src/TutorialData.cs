/*
 * A shared asset that holds a completion flag per tutorial step, indexed by TutorialStepName
 * value, along with the current step. Changes are broadcast through a global event that carries a
 * step number. After completing or undoing a step, GetNextTutorialStep scans from index 1 for the
 * first incomplete step, makes it current, and broadcasts it. Index 0, Default, means no tutorial
 * is running.
 */
using System;
using Zenrovan.Events;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object/Tutorial/Tutorial Data")]
public class TutorialData : ScriptableObject
{
    [Serializable]
    public class TutorialStep
    {
        public string description;
        public bool complete;
    }

    public enum TutorialStepName
    {
        Default,
        Prologue1_1,
        Prologue1_2,
        Prologue1_3,
        Prologue1_4,
        Prologue1_5,
        Prologue2_1,
        Prologue2_2,
        Prologue2_3,
        Prologue2_4,
        C1L1_1,
        C1L1_2,
        C1L1_3,
        C1L1_4,
        C1L1_5,
        C1L1_6,
        C1L1_7,
        C1L1_8,
        C1L1_END,
        C5L1_1,
        C5L1_2,
        C5L1_END,

        C7L1_1,
        C7L1_2,
        C7L1_3,
        C7L1_4,
        C7L1_END
    }

    /// <summary>
    /// Each entry is indexed by its enum value, so the array needs an entry for every step that is
    /// used.
    /// </summary>
    [SerializeField] private TutorialStep[] tutorialSteps;

    [SerializeField] private GlobalEvent onTutorialStepChange = default;

    public TutorialStepName CurrentStep { get; private set; }

    public void ResetTutorials()
    {
        CurrentStep = TutorialStepName.Default;

        for( int i = 0; i < tutorialSteps.Length; i++ )
        {
            tutorialSteps[ i ].complete = false;
        }
    }

    public void SetTutorialStep( TutorialStepName name )
    {
        SetTutorialStep( ( int )name );
    }

    public void SetTutorialStep( int tutorialStep )
    {
        CurrentStep = ( TutorialStepName )tutorialStep;

        onTutorialStepChange.InvokeGlobal( tutorialStep );
    }

    public void UndoCompleteTutorial( TutorialStepName name )
    {
        UndoCompleteTutorial( ( int )name );
    }

    public void UndoCompleteTutorial( int tutorialStep )
    {
        tutorialSteps[ tutorialStep ].complete = false;
        // Listeners receive the recomputed next step, not the step that was undone.
        onTutorialStepChange.InvokeGlobal( GetNextTutorialStep() );
    }

    public void CompleteTutorial( TutorialStepName name )
    {
        CompleteTutorial( ( int )name );
    }

    public void CompleteTutorialStop( int tutorialStep )
    {
        // Marks the step complete without moving CurrentStep or broadcasting.
        tutorialSteps[ tutorialStep ].complete = true;
    }

    public void CompleteTutorial( int tutorialStep )
    {
        tutorialSteps[ tutorialStep ].complete = true;
        onTutorialStepChange.InvokeGlobal( GetNextTutorialStep() );
    }

    public void CompleteTutorialUpTo( TutorialStepName name )
    {
        CompleteTutorialUpTo( ( int )name );
    }

    /// <summary>
    /// Marks steps 1 through tutorialStep inclusive. For example, Prologue1_3 (3) marks 1, 2 and 3,
    /// and the next step then becomes 4 if it is incomplete.
    /// </summary>
    public void CompleteTutorialUpTo( int tutorialStep )
    {
        for( int i = 1; i <= tutorialStep; i++ )
        {
            tutorialSteps[ i ].complete = true;
        }

        onTutorialStepChange.InvokeGlobal( GetNextTutorialStep() );
    }

    public int GetNextTutorialStep()
    {
        // Index 0 is skipped; when every later step is complete, the result is Default and 0.
        for( int i = 1; i < tutorialSteps.Length; i++ )
        {
            if( !tutorialSteps[ i ].complete )
            {
                CurrentStep = ( TutorialStepName )i;
                return i;
            }
        }

        CurrentStep = TutorialStepName.Default;
        return 0;
    }

    public void Completed( TutorialStepName name )
    {
        Completed( ( int )name );
    }

    public bool Completed( int step )
    {
        return tutorialSteps[ step ].complete;
    }

    public bool InTutorial()
    {
        return CurrentStep != TutorialStepName.Default;
    }
}
