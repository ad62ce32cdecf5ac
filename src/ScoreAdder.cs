using UnityEngine;

/// <summary>
/// Scores one destructible piece once, either when it is destroyed or as soon as it is active,
/// depending on onDestruction.
/// </summary>
public class ScoreAdder : MonoBehaviour {

    public types type;
    public bool onDestruction = false;
    

    public enum types
    {
        Wall, Corner, Interior, Roof
        ,BuildingSpecial, Vegetation, StreetProp, StreetSpecial
    }

    void OnDestroy()
    {
        // With onDestruction set, points are added only when the object itself is destroyed.
        if (onDestruction == true) { AddScore(); }
    }

	// Update is called once per frame
	void Update () {
        // Without onDestruction, scoring runs on the first active frame, and AddScore then removes
        // this component so it does not repeat.
        if (gameObject.activeSelf == true && onDestruction == false)
        { AddScore(); }
	}
    
    void AddScore()
    {
        int points = 0;
        if(type == types.Wall)
        {points = 3;}else
        if (type == types.Corner)
        {points = 1;}else
        if (type == types.Interior)
        {points = 5;}else
        if (type == types.Roof)
        {points = 5;}else
        if (type == types.Vegetation)
        {points = 1;}else
        if (type == types.StreetProp)
        {points = 1;}else
        if (type == types.StreetSpecial)
        { points = 3; } else
        if (type == types.BuildingSpecial)
        { points = 20; }

        // Only Wall, Interior, Roof and the specials add score here; the other types get a point
        // value but do nothing further.
        if(type == types.Interior || type == types.Roof || type == types.Wall || type == types.BuildingSpecial || type == types.StreetSpecial)
        {
            // In none or Zen mode nothing is added and the component stays, so Update tries again
            // on the next frame.
            if (Maximum_GameManager.Instance.CurrentMode == SelectedMode.none || Maximum_GameManager.Instance.CurrentMode == SelectedMode.Zen)
            { return; }

            GameSettings.Instance.UpdateScore(points);

            GameObject scoreTag;
            ObjectLabel label;
            scoreTag = Instantiate(Resources.Load("ScoreTag") as GameObject);
            label = scoreTag.GetComponent<ObjectLabel>();
            // Start is called by hand so the label is set up before Target is set and Update
            // places it in the same frame.
            label.Start();
            label.Target = this.transform;
            scoreTag.GetComponent<GUIText>().text = "+" + points.ToString();
            label.Update();

            if (type == types.StreetSpecial || type == types.BuildingSpecial)
            { GameSettings.Instance.statSpecialsDestroyed++; }
            else
            { GameSettings.Instance.statBuildingsDestroyed++; }

            if(onDestruction == false)
            { Destroy(this); }
        }
    }

}
