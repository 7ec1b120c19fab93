/*
 * Voice command behaviours, such as bark, sit or dance, choose their sound from BehaviourType.
 * Each one awards Action experience when it finishes.
 */
using System;
using UnityEngine;

public class AnimalBehaviourVoiceCommand : AnimalBehaviourBase
{
    protected override AudioClip GetCurrentAudioClip(int animStateHash)
    {
        switch (BehaviourType)
        {
            case AnimalBehaviourType.Bark:
                return m_animalController.Sounds.CommandBark;

            case AnimalBehaviourType.GivePaw:
                return m_animalController.Sounds.CommandGiveHand;

            case AnimalBehaviourType.SitDown:
                return m_animalController.Sounds.CommandSit;

            case AnimalBehaviourType.LieDown:
                return m_animalController.Sounds.CommandLay;

            case AnimalBehaviourType.Somersault:
                return m_animalController.Sounds.CommandRoll;

            case AnimalBehaviourType.Dance1:
            case AnimalBehaviourType.Dance2:
            case AnimalBehaviourType.Dance3:
            case AnimalBehaviourType.Dance4:
            case AnimalBehaviourType.Dance5:
                // The five single dances play without a command sound.
                return null;

            case AnimalBehaviourType.DanceFull:
                return m_animalController.Sounds.DanceFull;
        }

        // A BehaviourType outside this list throws when its sound is requested.
        throw new Exception("Unknown behaviour type '" + BehaviourType + "'");
    }

    protected override void OnFinishBehaviourInner()
    {
        base.OnFinishBehaviourInner();
        // Experience is added after the base finish has run.
        WelmeTix.Singleton<ExperienceManager>.Instance.AddExperience(ExperienceType.Action);
    }
}
