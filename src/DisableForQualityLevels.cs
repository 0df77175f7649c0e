/*
 * Keeps objectToDisable's active state in step with the game's quality level. Start launches a
 * coroutine that checks the current level every reactionTime seconds and reapplies the rule on the
 * first pass or when the level changes.
 */
using System.Collections;
using UnityEngine;

public class DisableForQualityLevels : MonoBehaviour 
{
    public GameObject objectToDisable = null;
    public QualityLevel minQualityLevel = QualityLevel.Good;
    public bool enable = true;
    public float reactionTime = 0.1f;
    private void Start()
    {
        StartCoroutine(DisableLevels());
    }
    public IEnumerator DisableLevels()
    {
        QualityLevel previousLevel = QualityLevel.Fantastic;
        // Forces the first pass to apply the rule even though previousLevel starts equal to a real
        // level.
        bool first = true;
        while (true)
        {
            if (first || QualitySettings.currentLevel != previousLevel)
            {
                ActivateForCurrentQuality();
                previousLevel = QualitySettings.currentLevel;
                first = false;
            }
            yield return new WaitForSeconds(reactionTime);
        }
    }
    public void ActivateForCurrentQuality()
    {
        if (objectToDisable != null)
        {
            // Enum comparison by underlying value: with min Good and current Beautiful, the result
            // is negative, so enable is applied; below Good, !enable is applied.
            if (minQualityLevel.CompareTo(QualitySettings.currentLevel) <= 0)
            {
                objectToDisable.SetActiveRecursively(enable);
            }
            else
            {
                objectToDisable.SetActiveRecursively(!enable);
            }
        }
    }
}
