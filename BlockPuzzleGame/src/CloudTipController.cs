using System.Collections;
using WelmeTix;
using UnityEngine;

public class CloudTipController : MonoBehaviour
{
    /// <summary>
    /// Seconds the pet must stay idle between one tip closing and the next appearing.
    /// </summary>
    private const float ProcessingTime = 10;
    private AnimalBehaviourIdle idleBeh;
    private Transform instRoot;
    private Coroutine processing;
    private AnimalCloudTip currentTip;

    private bool isCanProcessing;

    public void Activate(AnimalController animalController)
    {
        instRoot = animalController.Root;
        idleBeh = animalController.GetBehaviour<AnimalBehaviourIdle>(AnimalBehaviourType.Idle);
        idleBeh.EventBehaviourStarted += OnBehaviourStarted;
        idleBeh.EventBehaviourFinished += OnBehaviourEnded;
    }

    private void OnBehaviourEnded(AnimalBehaviourType obj)
    {
        // Clearing the flag also stops OnTipClosed from restarting the loop once idle has ended.
        isCanProcessing = false;
        StopProcessing();
    }

    private void OnBehaviourStarted(AnimalBehaviourType obj)
    {
        isCanProcessing = true;
        StartProcessing();
    }

    private void StartProcessing()
    {
        if (!isCanProcessing)
            return;
        // Stops any earlier loop first so that idle restarts never run two loops at once.
        StopProcessing();
        processing = StartCoroutine(Processing());
    }
    private void StopProcessing()
    {
        if (processing != null)
            StopCoroutine(processing);
    }

    private IEnumerator Processing()
    {
        while (true)
        {
            yield return new WaitForSeconds(ProcessingTime);
            ShowCloudTip();
        }
    }

    private void ShowCloudTip()
    {
        float sleeValue = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
        float toiletValue = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Toilet);
        float playValue = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Play);
        float feedValue = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Feed);
        float minValue = Mathf.Min(Mathf.Min(sleeValue, toiletValue), Mathf.Min(playValue, feedValue));
        HappinessType target = HappinessType.Play;
        // On ties the order is Sleep, Toilet, Feed, then Play. If all four are equal, Sleep wins.
        if (minValue == sleeValue)
            target = HappinessType.Sleep;
        else if (minValue == toiletValue)
            target = HappinessType.Toilet;
        else if (minValue == feedValue)
            target = HappinessType.Feed;

        // The loop stops while a tip is on screen and restarts from OnTipClosed. A full cycle is
        // therefore about 10 + 4.2 s.
        StopProcessing();
        currentTip = CreateCloudTip();
        currentTip.CloudTipEnded += OnTipClosed;
        currentTip.Show(target);
    }

    private void OnTipClosed()
    {
        currentTip.CloudTipEnded -= OnTipClosed;
        StartProcessing();
    }

    private AnimalCloudTip CreateCloudTip()
    {
        // Loaded on every tip. The prefab at Resources/CloudTip/CloudTip must have AnimalCloudTip
        // on its root.
        Object tipPrefab = Resources.Load("CloudTip/CloudTip");
        AnimalCloudTip tip = ((GameObject)Instantiate(tipPrefab, instRoot)).GetComponent<AnimalCloudTip>();
        tip.transform.localScale = Vector3.one;
        tip.transform.localPosition = Vector3.zero;
        return tip;
    }

    /// <summary>
    /// Activate must have run first, otherwise idleBeh is null here.
    /// </summary>
    protected void OnDestroy()
    {
        idleBeh.EventBehaviourFinished -= OnBehaviourEnded;
        idleBeh.EventBehaviourStarted -= OnBehaviourStarted;
    }
}
