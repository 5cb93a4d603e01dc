/*
 * Fades the material alpha of a path terrain to reveal or hide an area, and turns its polygon
 * collider off while the area is revealed. Reveal and Hide set the direction of the fade and
 * restart a counter. Update then sets the alpha each frame until the counter expires, and at that
 * point it applies the final alpha.
 */
using UnityEngine;

public class AreaEntity : MonoBehaviour {

    public float transitionTime = 2.0f;
    private Ferr2DT_PathTerrain area;
    public int id = 0;
    private Counter transitionCounter;

    bool revealed = false;
    bool inTransition = false;

	// Use this for initialization
	void Start () {
        area = GetComponent<Ferr2DT_PathTerrain>();
        // Each fade lasts half of transitionTime.
        transitionCounter = new Counter(transitionTime * 0.5f);
        transitionCounter.Clamp();
        // revealed can already be true here if RevealImmidately ran before Start; area was still
        // null at that point, so the transparent colour is applied here instead.
        if(revealed)
        {
            area.vertexColor = new Color32(255, 255, 255, 0);
            UpdateMaterial();
        }
	}

    private void UpdateMaterial()
    {
        if(area)
        {
            // Renderer.materials returns this renderer's own material instances, so the colour
            // change affects only this area.
            Material[] materials = area.GetComponent<MeshRenderer>().materials;

            if(materials != null)
            {
                for(int i = 0; i < materials.Length; i++)
                {
                    materials[i].SetColor("_Color", area.vertexColor);
                }
            }
        }
    }

	
	// Update is called once per frame
	void Update ()
    {
        if (inTransition)
        {
            transitionCounter.Tick(Time.deltaTime);

            if (transitionCounter.IsExpired())
            {
                area.vertexColor = revealed? new Color32(255,255,255,0) : new Color32(255, 255, 255, 255);
                UpdateMaterial();
                inTransition = false;
            }
            else
            {
                // When revealing, the progress is inverted so alpha falls from 255 to 0. Example:
                // progress 0.25 while revealing gives alpha (byte)(255 * 0.75) = 191.
                float percent =transitionCounter.Percent();
                if(revealed)
                    percent = 1- percent;
                area.vertexColor = new Color32(255, 255, 255, (byte)(255 * percent));
                UpdateMaterial();
            }    
        }
    }

    public void Reveal()
    {
        transitionCounter.Reset();
        revealed = true;
        inTransition = true;

        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
        if (collider)
            collider.enabled = false;
        MonoSingleton<SoundManager>.GetInstance().PlaySound("Play_UI_Hidden",false, gameObject) ;
    }

    public void RevealImmidately()
    {
        // Sets the state and turns off the collider without starting a fade or touching the
        // counter.
        revealed = true;

        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
        if (collider)
            collider.enabled = false;
        UpdateMaterial();
    }

    public void Hide()
    {
        transitionCounter.Reset();
        revealed = false;
        inTransition = true;

        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
        if (collider)
            collider.enabled = true;
    }
		
	
}
