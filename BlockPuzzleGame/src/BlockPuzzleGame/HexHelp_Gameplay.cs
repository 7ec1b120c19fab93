using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelmeTix;

namespace BlockPuzzleGame
{
    /// <summary>
    /// Pairs a board block with an integer counter.
    /// </summary>
    public class BombModedetails
    {
        public BlockData block;
        public int counter;

        public BombModedetails(BlockData _block, int _counter)
        {
            block = _block;
            counter = _counter;
        }
    }

    /// <summary>
    /// Serializable so these indices show and persist in the Inspector; Space only adds gaps there.
    /// </summary>
    [Serializable]
    public class RowColumnData
    {
        public int RowStartIndex;
        public int AddtoRow;
        [Space]
        public int columnStartIndex;
        public int AddtoColumn;
        [Space]
        public int rowLastElement;
        public int columnLastElement;
    }

    /// <summary>
    /// Runs the hex tutorial in two steps: fill row 2, then column 2. It then marks the tutorial
    /// done and closes the screen.
    /// </summary>
    public class HexHelp_Gameplay : MonoBehaviour
    {
        Transform blockContainer;
        Transform HelpContent;
        Transform handImage;
        Vector3 targetPosition;
        Vector3 blockPosition;

        /// <summary>
        /// Set to "Horizontal" or "Verticle". Every check compares against "Horizontal" only, so
        /// any other value means the column step.
        /// </summary>
        public string helpMode = string.Empty;
        float blockTransitionTime = 0.5f;

        void Start()
        {
            HelpContent = transform.Find("GamePlay-Content").Find("Content");
            blockContainer = BlockTrayManager.instance.blockContainer;

            helpMode = "Horizontal";
            PlaceObject();
            // Recolours the board 0.1 s later instead of inline, once BlockList holds the cells.
            Invoke("ChangeBlockColor", 0.1f);

            HelpContent.Find("txt-help1").gameObject.SetActive(true);

            handImage = transform.Find("GamePlay-Content/img-hand").transform;
            Invoke("HandAnimation", 1f);
        }

        /// <summary>
        /// Puts the hand on a tray piece and slides it to the target cell. The row step goes from
        /// slot 0 to cell (2,1), the column step from slot 2 to cell (1,2). List.Find returns null
        /// if that cell is absent, and .block would then throw.
        /// </summary>
        void HandAnimation()
        {
            if (HelpContent.Find("txt-help1").gameObject.activeSelf)
            {
                targetPosition = BlockManager.instance.BlockList.Find(o => o.rowId == 2 && o.columnId == 1).block.transform.position;
                blockPosition = blockContainer.GetChild(0).GetChild(0).position;
            }
            else
            {
                targetPosition = BlockManager.instance.BlockList.Find(o => o.rowId == 1 && o.columnId == 2).block.transform.position;
                blockPosition = blockContainer.GetChild(2).GetChild(0).position;
            }
            // Zeroing z keeps the hand in the UI plane so the tween moves only x and y.
            blockPosition.z = 0;
            targetPosition.z = 0;

            handImage.transform.position = blockPosition;
            handImage.gameObject.SetActive(true);

            EGTween.MoveTo(handImage.gameObject, EGTween.Hash("Delay", 1f, "x", targetPosition.x, "y", targetPosition.y, "time", 2.5f, "easeType", EGTween.EaseType.linear));

            // 1 s delay plus a 2.5 s move, so the hand rests 1 s on the target before the first
            // repeat at 4.5 s.
            Invoke("RepeatHandAnimation", 4.5f);
        }

        void RepeatHandAnimation()
        {
            handImage.transform.position = blockPosition;

            // 0.5 s delay plus a 2.5 s move inside a 4 s cycle leaves the same 1 s rest at the
            // target.
            EGTween.MoveTo(handImage.gameObject, EGTween.Hash("Delay", 0.5f, "x", targetPosition.x, "y", targetPosition.y, "time", 2.5f, "easeType", EGTween.EaseType.linear));
            // Reschedules itself, so the loop runs until CancelInvoke is called or this object is
            // destroyed.
            Invoke("RepeatHandAnimation", 4f);
        }
        public void StophandAnimation()
        {
            if (handImage.gameObject.activeSelf)
            {
                EGTween.Stop(handImage.gameObject);
                handImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Lights only the line the player must fill: row 2 in the row step, column 2 in the column
        /// step. Every other cell is dimmed and its collider disabled so it takes no hits.
        /// </summary>
        void ChangeBlockColor()
        {
            Color LowOpacity = new Color(0.77f, 0.82f, 0.87f, 0.3f);
            Color HighOpacity = Color.white;

            if (BlockManager.instance.BlockList != null && BlockManager.instance.BlockList.Count > 0)
            {
                for (int i = BlockManager.instance.BlockList.Count - 1; i >= 0; i--)
                {
                    BlockData tempblock = BlockManager.instance.BlockList[i];
                    if (helpMode == "Horizontal")
                    {
                        if (tempblock.rowId == 2)
                        {
                            tempblock.block.GetComponent<Image>().color = HighOpacity;
                            tempblock.block.GetComponent<PolygonCollider2D>().enabled = true;
                        }
                        else
                        {
                            tempblock.block.GetComponent<Image>().color = LowOpacity;
                            tempblock.block.GetComponent<PolygonCollider2D>().enabled = false;
                        }
                    }
                    else
                    {
                        if (tempblock.columnId == 2)
                        {
                            tempblock.block.GetComponent<Image>().color = HighOpacity;
                            tempblock.block.GetComponent<PolygonCollider2D>().enabled = true;
                        }
                        else
                        {
                            tempblock.block.GetComponent<Image>().color = LowOpacity;
                            tempblock.block.GetComponent<PolygonCollider2D>().enabled = false;
                        }
                    }
                }
            }
            // The guide rectangle frames a row by default; a 90° turn makes it frame the column.
            if (helpMode != "Horizontal")
            {
                transform.Find("GamePlay-Content/img-rect").transform.eulerAngles = new Vector3(0f, 0f, 90f);
            }
        }

        /// <summary>
        /// After the row is filled, this switches to the column step. The tray is cleared and
        /// re-dealt 1 s later.
        /// </summary>
        public void OnRowComplete()
        {
            HelpContent.Find("txt-help1").gameObject.SetActive(false);
            HelpContent.Find("txt-help3").gameObject.SetActive(true);
            HelpContent.Find("txt-help2").gameObject.SetActive(true);
            helpMode = "Verticle";
            CancelInvoke("RepeatHandAnimation");
            Invoke("ResetBlockContainer", 1f);
        }

        void ResetBlockContainer()
        {
            // Must run after helpMode has changed so the column, not the row, is lit.
            ChangeBlockColor();
            foreach (Transform item in blockContainer)
            {
                if (item.childCount > 0)
                {
                    Destroy(item.GetChild(0).gameObject);
                }
            }

            // Destroy only takes effect at the end of the frame. The 0.2 s delay lets PlaceObject
            // count all slots empty and deal a fresh set.
            Invoke("PlaceObject", 0.2f);
            HelpContent.Find("txt-help3").gameObject.SetActive(false);
            HelpContent.Find("txt-help2").gameObject.SetActive(false);
            HelpContent.Find("txt-help4").gameObject.SetActive(true);
            Invoke("HandAnimation", 1f);
        }

        public void OnColumnComplete()
        {
            HelpContent.Find("txt-help4").gameObject.SetActive(false);
            HelpContent.Find("txt-help5").gameObject.SetActive(true);

            transform.Find("GamePlay-Content/img-rect").gameObject.SetActive(false);
            StartCoroutine(HelpComplete());
        }

        /// <summary>
        /// The 1 s wait keeps the final message visible. The screen closes and the hex tutorial is
        /// stored as done before the shared completion event is raised.
        /// </summary>
        IEnumerator HelpComplete()
        {
            yield return new WaitForSeconds(1f);
            GameController.instance.OnCloseButtonPressed();
            GameDataManager.instance.isHelpRunning = 0;
            SingletonManual<Profile>.Instance.MiniGamesSettings.HexPuzzleTutorial = 1;
            ClassicHelp_Gameplay.OnTutorialComplete.SafeInvoke();
        }

        /// <summary>
        /// Fills the three tray slots. With all empty it deals blockList[0..2] in the row step, or
        /// [2..4] in the column step. With exactly two filled it closes the gap and refills the
        /// last slot. Any other count does nothing.
        /// </summary>
        public void PlaceObject()
        {
            int counter = 0;

            List<Transform> temp = BlockTrayManager.instance.blockList;

            foreach (Transform item in blockContainer)
            {
                if (item.childCount > 0)
                {
                    counter++;
                }
            }

            if (counter == 2)
            {
                // If slot 0 is empty, slots 1 and 2 each move one left. If slot 1 is empty, slot 2
                // moves into it. Either way slot 2 ends up empty, so the i == 3 pass spawns
                // blockList[2] there.
                for (int i = 1; i <= 3; i++)
                {
                    if (blockContainer.GetChild(i - 1).childCount <= 0)
                    {
                        if (i == 1)
                        {
                            if (blockContainer.GetChild(i).childCount > 0)
                            {
                                swapObject(blockContainer.GetChild(i - 1), blockContainer.GetChild(i).GetChild(0));
                                swapObject(blockContainer.GetChild(i), blockContainer.GetChild(i + 1).GetChild(0));
                            }
                        }
                        else if (i == 2)
                        {
                            if (blockContainer.GetChild(i).childCount >= 0)
                            {
                                swapObject(blockContainer.GetChild(i - 1), blockContainer.GetChild(i).GetChild(0));
                            }
                        }
                        else
                        {
                            GameObject spawnd = Instantiate(temp[2].gameObject);
                            spawnd.transform.SetParent(blockContainer.GetChild(i - 1).transform);
                            spawnd.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                            // Tray pieces are shown at 60% scale.
                            spawnd.transform.localScale = new Vector3(.6f, .6f, 1f);
                            spawnd.gameObject.SetActive(true);
                            EGTween.MoveFrom(spawnd, EGTween.Hash("isLocal", true, "x", 50, "time", blockTransitionTime));
                        }
                    }
                }

                blockContainer.GetChild(1).GetComponent<Image>().raycastTarget = true;
                blockContainer.GetChild(helpMode == "Horizontal" ? 2 : 0).GetComponent<Image>().raycastTarget = true;
            }
            else if (counter == 0)
            {
                blockContainer.GetChild(1).GetComponent<Image>().raycastTarget = false;
                blockContainer.GetChild(helpMode == "Horizontal" ? 2 : 0).GetComponent<Image>().raycastTarget = false;

                for (int i = 0; i < 3; i++)
                {
                    GameObject spawnd = Instantiate(temp[helpMode == "Horizontal" ? i : i + 2].gameObject);
                    spawnd.transform.SetParent(blockContainer.GetChild(i).transform);
                    spawnd.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    spawnd.transform.localScale = new Vector3(.6f, .6f, 1f);
                    spawnd.gameObject.SetActive(true);
                }
                // The whole tray slides in from local x = 50.
                EGTween.MoveFrom(blockContainer.gameObject, EGTween.Hash("isLocal", true, "x", 50, "time", blockTransitionTime));
            }
        }

        /// <summary>
        /// Reparenting is immediate, so childCount reflects the move at once; only the glide to
        /// local x = 0 takes blockTransitionTime.
        /// </summary>
        public void swapObject(Transform parentBlock, Transform blockToTansit)
        {
            blockToTansit.SetParent(parentBlock);
            EGTween.MoveTo(blockToTansit.gameObject, EGTween.Hash("isLocal", true, "x", 0, "time", blockTransitionTime));
        }
    }
}
