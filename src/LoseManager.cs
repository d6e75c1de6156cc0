using UnityEngine;

/// <summary>
/// Keeps count of the barricades still standing and removes the trees when the countdown ends.
/// </summary>
public class LoseManager : MonoBehaviour
{
    public GameObject[] objectsToLose;
    public GameObject[] trees;
    public int totalBarricades;

    void Awake()
    {
        countBarricades();
    }

    void Update()
    {
        countBarricades();
    }

    private void countBarricades()
    {
        int kept = 0;
        foreach (GameObject barricade in objectsToLose)
        {
            if (!barricade.GetComponent<Barricade>().eliminated)
            {
                kept++;
            }
        }
        totalBarricades = kept;
    }

    public void DestroyTrees()
    {
        foreach (GameObject tree in trees)
        {
            Destroy(tree);
        }
        Debug.Log("Trees destroyed: " + trees.Length);
    }
}
