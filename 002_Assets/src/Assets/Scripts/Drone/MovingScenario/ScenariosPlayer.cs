/*
 * Plays copies of the Scenarios prefabs back to back, destroying each finished copy and picking
 * the next one at random.
 */
using UnityEngine;

public class ScenariosPlayer : GameBaseBehaviour {

	public Scenario[] Scenarios;

	Scenario curScenario;
	
	int curIdx = -1;

	void Update ()
	{
		if (Scenarios.Length == 0) return;

		if (curScenario != null && curScenario.IsPlaying) return;

        if (curScenario != null)
        {
            Destroy(curScenario.gameObject);
        }

        if (Scenarios.Length > 1)
        {
            int lastIdx = curIdx;
            // Rerolls until the index changes, so one prefab never plays twice in a row; curIdx
            // starts at -1, so any first pick is accepted.
            while (curIdx == lastIdx)
            {
                curIdx = Random.Range(0, Scenarios.Length);
            }
        }
        else
        {
            curIdx = 0;
        }

        curScenario = (Scenario)Instantiate(Scenarios[curIdx]);
		curScenario.Run();
	}
}
