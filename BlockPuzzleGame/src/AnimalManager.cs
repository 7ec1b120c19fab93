/*
 * Holds the current player animal controller and re-raises its behaviour, animation and
 * tummy-scratch events as its own, so listeners subscribe once here instead of to each controller.
 * The Player setter moves all subscriptions from the old controller to the new one. Most other
 * members act on the player's transform or behaviours. Some return early when no player is set,
 * while others assume one is.
 */
using System;
using UnityEngine;

public class AnimalManager{
    public event Action EventPlayerAnimalSet;
    public event Action<AnimalBehaviourType> EventPlayerBehaviourStarted;
    public event Action<AnimalBehaviourType> EventPlayerBehaviourEnded;
    public event Action<int> EventPlayerAnimationEnded;
    public event Action<float> EventPlayerScratchValueChanged;
    public event Action EventBehaviourUpdated;

    public bool IsPlayerExist {
        get { return Player != null; }
    }

    public BaseAnimalController Player {
        get {
            return m_controller;
        }
        set {
            // Setting the same controller again does nothing, so handlers are never subscribed
            // twice.
            if(m_controller == value) return;
            // The old controller's handlers are removed first, so it can no longer raise events
            // through this manager.
            if(m_controller != null) {
                AnimalBehaviourScratchTummy scratchBeh = m_controller.GetBehaviour<AnimalBehaviourScratchTummy>(AnimalBehaviourType.ScratchTummy);
                if(scratchBeh != null) {
                    scratchBeh.EventFillValueChanged -= OnPlayerScratchChanged;
                }
                m_controller.EventAnimationEnded -= OnPlayerAnimationEnded;
                m_controller.EventBehaviourStarted -= OnAnimalBehaviourStarted;
                m_controller.EventBehaviourEnded -= OnAnimalBehaviourEnded;
                m_controller.EventBehaviorUpdated -= OnBehaviourUpdated;
            }
            m_controller = value;
            if(value != null) {
                value.EventBehaviorUpdated += OnBehaviourUpdated;
                value.EventBehaviourEnded += OnAnimalBehaviourEnded;
                value.EventBehaviourStarted += OnAnimalBehaviourStarted;
                value.EventAnimationEnded += OnPlayerAnimationEnded;
                // The scratch behaviour is optional; without one, no scratch events are forwarded.
                AnimalBehaviourScratchTummy scratchBeh = m_controller.GetBehaviour<AnimalBehaviourScratchTummy>(AnimalBehaviourType.ScratchTummy);
                if(scratchBeh != null) {
                    scratchBeh.EventFillValueChanged += OnPlayerScratchChanged;
                }
                // Raised only for a non-null player; setting null detaches silently.
                EventPlayerAnimalSet.SafeInvoke();
            }
        }
    }

    /// <summary>
    /// Requires a player: with none set, this and the other members that skip the null check throw.
    /// </summary>
    public AnimalIdentifier PlayerIdentifier {
        get { return Player.Animal; }
    }

    public Transform PlayerParent {
        get { return Player.transform.parent; }
        set { Player.transform.parent = value; }
    }

    public Vector3 LocalPlayerPosition {
        get { return Player.transform.localPosition; }
    }

    public Vector3 LocalPlayerScale {
        get { return Player.transform.localScale; }
    }

    /// <summary>
    /// Returns Unknown when no player is set.
    /// </summary>
    public AnimalBehaviourType PlayerCurrentBehType {
        get {
            if(Player == null) return AnimalBehaviourType.Unknown;
            return Player.CurrentBehaviour.BehaviourType;
        }
    }

    public void StartPlayerBehaviour(AnimalBehaviourType behType) {
        Player.StartNewBehaviour(behType);
    }

    public void ForceStartPlayerBehaviour(AnimalBehaviourType behType) {
        Player.ForceStartNewBehaviour(behType);
    }

    public T GetPlayerBehaviour<T>(AnimalBehaviourType behType) where T : AnimalBehaviourBase {
        return Player.GetBehaviour<T>(behType);
    }

    /// <summary>
    /// Returns false when there is no player to show or hide.
    /// </summary>
    public bool SetPlayerActive(bool isActive) {
        if(Player == null) return false;
        Player.gameObject.SetActive(isActive);
        return true;
    }

    /// <summary>
    /// Turns the player around the world up axis, whatever the parent's orientation.
    /// </summary>
    public void RotatePlayer(float deltaAngle) {
        Player.transform.Rotate(Vector3.up, deltaAngle, Space.World);
    }

    public void SetPlayerTransform(Vector3 position) {
        if(Player == null) return;
        // Rotation and scale go back to identity before the position is applied.
        ResetPlayerTransform();
        Player.transform.localPosition = position;
    }

    public void SetPlayerScale(Vector3 scale) {
        if(Player == null) return;
        Player.transform.localScale = scale;
    }

    public void ResetPlayerTransform() {
        if(Player == null) return;
        Player.transform.localPosition = Vector3.zero;
        Player.transform.localRotation = Quaternion.identity;
        // Besides the controller's own transform, the animal's scale and the Root's rotation are
        // reset, because those are separate transforms that can hold their own changes.
        Player.transform.localScale = Vector3.one;
        Player.Animal.transform.localScale = Vector3.one;
        Player.Root.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Resets only rotation: position and scale are kept, and the animal's scale is not touched.
    /// </summary>
    public void ResetPlayerRotation() {
        if(Player == null) return;
        Player.transform.localRotation = Quaternion.identity;
        Player.Root.localRotation = Quaternion.identity;
    }

    public void ReloadPlayerAnimal() {
        Player.ReloadAnimalContent();
    }

    /// <summary>
    /// These handlers only forward the controller's events to this manager's subscribers.
    /// </summary>
    private void OnAnimalBehaviourStarted(AnimalBehaviourType behType) {
        EventPlayerBehaviourStarted.SafeInvoke(behType);
    }

    private void OnAnimalBehaviourEnded(AnimalBehaviourType behType) {
        EventPlayerBehaviourEnded.SafeInvoke(behType);
    }

    private void OnPlayerAnimationEnded(int stateHash){
        EventPlayerAnimationEnded.SafeInvoke(stateHash);
    }

    private void OnPlayerScratchChanged(float newValue){
        EventPlayerScratchValueChanged.SafeInvoke(newValue);
    }

    private void OnBehaviourUpdated(){
        EventBehaviourUpdated.SafeInvoke();
    }

    private BaseAnimalController m_controller;
}
