/*
 * Turns mouse or touch drags into a static steering vector, clamped to 70 units, and mirrors it on
 * a UI marker while the game mode is InGame. Each start or retry resets it to straight up.
 */
using UnityEngine;

public class InputCustom : MonoBehaviour
{
    public static Vector2 direction;

    public RectTransform swipePoint;

    Vector3 lastmousePos;

    const float maxDist = 70;

    private void Awake()
    {
        EventsManager.OnStartGame += OnStartGame;
        EventsManager.OnRetryGame += OnStartGame;
    }

    void OnStartGame()
    {
        direction = Vector2.up * maxDist;
        swipePoint.anchoredPosition = direction;
        swipePoint.eulerAngles = Vector3.forward * Vector3.Angle(Vector3.up, direction) * Mathf.Sign(-direction.x);
    }


    void Update()
    {
        if (GameManager.gameMod == GameManager.GameMod.InGame)
        {
            if (!swipePoint.gameObject.activeInHierarchy)
            {
                swipePoint.gameObject.SetActive(true);
            }

            if (Input.GetMouseButtonDown(0))
            {
            lastmousePos = Input.mousePosition - (Vector3)direction.normalized * maxDist;
            }

            if (Input.GetMouseButton(0))
            {
                // On the press frame lastmousePos sits one unit vector times 70 behind the mouse,
                // so this adds direction.normalized*70 and the clamp restores full length in the
                // current heading. Later frames add the mouse movement since the previous frame.
                direction -= new Vector2(lastmousePos.x - Input.mousePosition.x, lastmousePos.y - Input.mousePosition.y);
                if (direction.magnitude > maxDist)
                {
                    direction = direction.normalized * maxDist;
                }
                swipePoint.anchoredPosition = direction;
                swipePoint.eulerAngles = Vector3.forward * Vector3.Angle(Vector3.up, direction) * Mathf.Sign(-direction.x);
                lastmousePos = Input.mousePosition;
            }
        }
    }

}
