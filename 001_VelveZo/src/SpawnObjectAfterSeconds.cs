/*
 * Waits delay seconds, then instantiates prefab at the position last recorded by Update, with the
 * prefab's own rotation, and hands the copy to MasterVolumeManager.main.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnObjectAfterSeconds : MonoBehaviour
{
    private void Start()
    {
        YieldHelper.StartCoroutine(Spawn());
    }

    void Update()
    {
        _targetPos = transform.position;
    }

    IEnumerator Spawn()
    {
        yield return new WaitForSeconds(delay);

        GameObject inst = Instantiate(prefab, _targetPos, prefab.transform.rotation);
        MasterVolumeManager.main.ProcessGameObject(inst);

        // Zero or negative destroyAfter keeps the spawned copy alive indefinitely.
        if( destroyAfter > 0 )
        {
            Destroy(inst, destroyAfter);
        }
    }

    public float delay = 1.0f;
    public float destroyAfter = 5;
    public GameObject prefab;

    private Vector3 _targetPos = Vector3.zero;
}
