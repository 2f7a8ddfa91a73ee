/*
 * Pool of rockets of one type: GetRocket returns a rocket whose body is inactive or instantiates a
 * new one from the type's model under this object, and Clear destroys the pooled rockets and
 * empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketPool : MonoBehaviour
{
	public RocketData rocketType;
	public List<Rocket> rockets;

    public void Clear()
    {
        // Entries destroyed elsewhere are dropped first, as in GetRocket.
        rockets.RemoveAll(item => item == null);
        foreach (Rocket r in rockets)
        {
            Destroy(r.gameObject);
        }
        rockets.Clear();
    }

	public GameObject GetRocket()
	{
		// Destroyed rockets compare equal to null in Unity and are pruned before reuse.
		rockets.RemoveAll(item => item == null);

		// A rocket counts as free when its body object is inactive; the rocket's own object is not
		// checked.
		for (int i = 0; i < rockets.Count; i++)
            if (!(rockets[i].body.activeInHierarchy))
				return rockets[i].gameObject;

        GameObject newRocket = Instantiate(rocketType.model);
		newRocket.transform.localScale = Vector3.one;
        // Assigning parent after instantiation keeps the world position.
        newRocket.transform.parent = this.transform;
		rockets.Add(newRocket.GetComponent<Rocket>());

		return newRocket;
	}
}
