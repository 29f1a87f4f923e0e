/*
 * Starts the game when the pointer is pressed on this object, but only while the game state is
 * READY_FOR_SHOOT; presses in any other state are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragToStart : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
       if( GameManager.instance.gameState == GameState.READY_FOR_SHOOT)
        {
            GameManager.instance.startGame();
        }

    }
}
