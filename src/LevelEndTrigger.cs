/*
 * Acts as the exit of a level. On a successful level completion it removes the blocking collider,
 * enables the trigger collider and hides the renderer. A player entering the enabled trigger then
 * asks LevelController to change level. On the final level it first sets NextLevel past the end of
 * the list, so the fade-out ends the game with a win.
 */
using System;
using UnityEngine;

public class LevelEndTrigger : MonoBehaviour
{
    public Collider triggerCollider;
    public Collider blocker;
    public Renderer renderer;
    // Start is called before the first frame update
    void Start()
    {
        LevelController.Instance.OnLevelComplete += OnLevelComplete;
    }
    private void OnDestroy()
    {
        if (LevelController.Instance != null)
        {
            LevelController.Instance.OnLevelComplete -= OnLevelComplete;
        }
    }
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        // The player is recognised by a PlayerController on the entering collider or any of its
        // parents.
        if (other.GetComponentInParent<PlayerController>() != null && triggerCollider.enabled)
        {
            if (LevelController.Instance.CurrentLevel == LevelController.Instance.LevelList.Count)
            {
                LevelController.Instance.NextLevel = LevelController.Instance.CurrentLevel + 1;
            }
            LevelController.Instance.ChangeLevel();
        }
    }

    private void OnLevelComplete(bool IsSuccess)
    {
        if (!IsSuccess)
        {
            return;
        }

        blocker.enabled = false;
        triggerCollider.enabled = true;
        renderer.enabled = false;
    }
}
