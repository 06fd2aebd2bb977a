/*
 * Tells LevelController that the section is finished, only once, when a collider on layer 8 enters
 * this trigger.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    bool isFinished = false;

    private void OnTriggerEnter2D(Collider2D collision){
        if(collision.gameObject.layer == 8 && !isFinished){
            isFinished = true;
            LevelController.Instance.SectionFinished();
        }
      
    }
}
