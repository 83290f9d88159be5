/*
 * Replaces itself with one prefab chosen at random in proportion to the entries' weights; if the
 * chosen entry's spawn is null, nothing appears.
 */
using System.Collections.Generic;
using UnityEngine;

public class Probabilistic : MonoBehaviour
{
    // Classes
    [System.Serializable]
    private class Chance
    {
        public GameObject spawn;
        public int weight;
    }
    // Constants
    // Enums
    // Structs
    // Serialized Variables
    [SerializeField] List<Chance> _chances;
    // Variables

    // Properties

    // Methods

    // Unity Functions
    private void Start()
    {
        int totalChance = 0;
        int i = 0;
        while (i < _chances.Count)
        {
            int chance = _chances[i].weight;
            if (chance == 0)
            {
                // Zero weights are dropped so the walk below never lands on them; i stays put
                // because removal shifts the next entry into place.
                _chances.RemoveAt(i);
                continue;
            }
            totalChance += chance;
            i++;
        }
        int randomNumber = Random.Range(0, totalChance);
        int j = 0;
        Chance aChance = _chances[0];
        int counter = aChance.weight;
        // Steps randomNumber units through the weights. Example, weights 2, 1, 3: total 6; r 0-1
        // picks the first, 2 the second, 3-5 the third.
        for (int h = 0; h < randomNumber; h++)
        {
            if (counter > 1)
            {
                counter--;
            }
            else
            {
                j++;
                aChance = _chances[j];
                counter = aChance.weight;
            }
        }
        if (aChance.spawn != null)
        {
            Instantiate(aChance.spawn, transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }
}
