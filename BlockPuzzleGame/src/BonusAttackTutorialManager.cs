using System;
using System.Collections;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;

public class BonusAttackTutorialManager : MonoBehaviour
{
    public GameObject fingerTutorial;
    public GameObject notFingerTutorial;
    
    private GameObject spawnTutorialBonus;
    private GameObject spawnTutorialBomb;
    public static bool IsActivate;
    public static bool isTutorReady;
    
    /// <summary>
    /// The tutorial runs only while the profile flag is not 1. EndTutorial sets it to 1, so the
    /// tutorial shows only once.
    /// </summary>
    void Start()
    {
        if(!WelmeTix.SingletonManual<Profile>.Instance.MiniGamesSettings.BonusAttackTutorial.Equals(1))
        {
           
            IsActivate = true;
            isTutorReady = false;
            
            // The spawner stays locked until the tutorial ends, so only the two tutorial objects
            // appear.
            GameManagerBonusAttack.instance.SpawnerBonusAttackManager.isLock = true;
            
            // The tutorial objects spawn when the level-up panel closes, not at Start.
            GameManagerBonusAttack.instance.MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
            
        }
        else
        {
            IsActivate = false;
            isTutorReady = false;
            
            Destroy(fingerTutorial);
            Destroy(notFingerTutorial);
            Destroy(gameObject);
        }
    }

    private void OnDestoy()
    {
        GameManagerBonusAttack.instance.MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;
    }
    
    private void CloseLevelUpPanel()
    {
        
        // Unsubscribing first means a later panel close cannot spawn a second tutorial pair.
        GameManagerBonusAttack.instance.MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;

        spawnTutorialBomb = GameManagerBonusAttack.instance.SpawnerBonusAttackManager.SpawnTutorialBomb();
        spawnTutorialBonus = GameManagerBonusAttack.instance.SpawnerBonusAttackManager.SpawnTutorialBonus();
        
        // Only the bonus is watched. Tapping it invokes OnDestroy, which ends the tutorial.
        spawnTutorialBonus.GetComponent<EnemyLogicBonusAttack>().OnDestroy += OnSpawnDesroy;
        
        StartCoroutine(TutorNextStep());
    }

    /// <summary>
    /// After 3 seconds taps are accepted. If the bonus still exists, the game pauses and pointers
    /// appear 0.1 units below each object.
    /// </summary>
    private IEnumerator TutorNextStep()
    {
        yield return new WaitForSeconds(3);
        
        isTutorReady = true;
        
        if(spawnTutorialBonus)
        {
            GameManagerBonusAttack.isPause = true;
            fingerTutorial.gameObject.SetActive(true);
            fingerTutorial.transform.localPosition = spawnTutorialBonus.transform.localPosition + new Vector3(0,-0.1f,0);
            notFingerTutorial.gameObject.SetActive(true);
            notFingerTutorial.transform.localPosition = spawnTutorialBomb.transform.localPosition + new Vector3(0,-0.1f,0);
        }
    }
    
    /// <summary>
    /// The handler is detached before the tutorial objects are torn down.
    /// </summary>
    private void OnSpawnDesroy(EnemyLogicBonusAttack obj)
    {
        obj.OnDestroy -= OnSpawnDesroy;
        EndTutorial();
    }
    
    private void EndTutorial()
    {

        isTutorReady = false;
        spawnTutorialBonus = null;
        spawnTutorialBomb = null;
        
        fingerTutorial.gameObject.SetActive(false);
        notFingerTutorial.gameObject.SetActive(false);
        
        WelmeTix.SingletonManual<Profile>.Instance.MiniGamesSettings.BonusAttackTutorial = 1;
        
        GameManagerBonusAttack.isPause = false;

        GameManagerBonusAttack.instance.SpawnerBonusAttackManager.isLock = false;
        
        IsActivate = false;
        
        Destroy(fingerTutorial);
        Destroy(notFingerTutorial);
        Destroy(gameObject);
    }
    
}
