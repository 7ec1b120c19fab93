/*
 * Moves the object tagged "Player" sideways with the pointer and drives its move and obstacle
 * animations. OnMouseDown, OnMouseDrag and OnMouseUp store the pointer's x change since the last
 * frame in action. Update sets the left or right animation from the sign of action and, while it
 * is nonzero, snaps the player's x to the pointer's world x, clamped to PositionRange. Hitting an
 * "Obstacle" trigger sets isDestroy, plays the boom animation, and 0.8 s later sets
 * GameManagerCosmoDog.canShowGameOverPanel. Restart clears isDestroy.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private float action;
    public SoundObject sound;

    public float shipSpeed = 4f;
    public Vector2 PositionRange = new Vector2(-2, 2);
    private GameObject playerDog;
    private Animator playerDogAnim;
    public BoxCollider2D Frame;

    private Vector3 touchPosition;

    void Start()
    {
        playerDog = GameObject.FindGameObjectWithTag("Player");
        playerDogAnim = GameObject.FindGameObjectWithTag("Player").GetComponent<Animator>();
    }

    void Update()
    {
        // A one-shot flag set elsewhere; it is reset here after clearing the boom animation.
        if (GameManagerCosmoDog.canAnimFalse)
        {
            playerDogAnim.SetBool("canObstacleBoom", false);
            GameManagerCosmoDog.canAnimFalse = false;
        }



        // action is 0 after release, and also on any drag frame where the pointer did not move
        // horizontally.
        if (action == 0)
        {
            playerDogAnim.SetBool("canMoveLeft", false);
            playerDogAnim.SetBool("canMoveRight", false);
        }


        if (action > 0)
        {
            playerDogAnim.SetBool("canMoveRight", true);
            playerDogAnim.SetBool("canMoveLeft", false);
            PlayerControl(Vector3.right);
        }

        if (action < 0)
        {
            playerDogAnim.SetBool("canMoveRight", false);
            playerDogAnim.SetBool("canMoveLeft", true);
            PlayerControl(Vector3.left);
        }
    }

    protected virtual void OnMouseDown()
    {
        touchPosition = Input.mousePosition;
    }

    protected virtual void OnMouseDrag()
    {
        // Per-frame delta, e.g. a pointer moving from x 100 to 112 gives action 12, which means
        // moving right.
        action = (Input.mousePosition - touchPosition).x;
        touchPosition = Input.mousePosition;
    }

    protected virtual void OnMouseUp()
    {
        action = 0;
    }

    private void PlayerControl(Vector3 direction)
    {
        var positionVector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Clamps the x position, e.g. a world x of 3.1 becomes 2 with the default range of (-2,
        // 2).
        var newPositionVector = new Vector3(Mathf.Clamp(positionVector.x, PositionRange.x, PositionRange.y), playerDog.transform.position.y, playerDog.transform.position.z);
        playerDog.transform.position = newPositionVector;
    }


    public void PlayerControlLeftDown()
    {

    }

    public void PlayerControlLeftUp()
    {
        playerDogAnim.SetBool("canMoveLeft", false);
    }

    public void PlayerControlRightDown()
    {

    }

    public void PlayerControlRightUp()
    {
        playerDogAnim.SetBool("canMoveRight", false);
    }

    private IEnumerator ShowPanel()
    {
        yield return new WaitForSeconds(0.8f);

        GameManagerCosmoDog.canShowGameOverPanel = true;

        playerDogAnim.SetBool("canObstacleBoom", false);
    }

    public bool isDestroy { get; private set; }

    void OnTriggerEnter2D(Collider2D Obj)
    {
        // Ignores further hits once the player is hit or the game-over panel is due.
        if(isDestroy || GameManagerCosmoDog.canShowGameOverPanel)
            return;

        if (Obj.tag == "Obstacle")
        {
            isDestroy = true;

            sound.PlaySound((int)EnumsCosmoDog.SoundType.Obstacle);

            // The obstacle stays for 1 s while the boom animation plays.
            Destroy(Obj.gameObject, 1f);
            playerDogAnim.SetBool("canObstacleBoom", true);

            StartCoroutine(ShowPanel());
        }
    }

    public void Restart()
    {
        isDestroy = false;
    }
}
