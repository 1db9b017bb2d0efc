using UnityEngine;
using System.Collections.Generic;

public class BlendingShader : MonoBehaviour {

    //Shader
    public Shader shader;

    public Color color1 = Color.white; 

    public Color color2 = Color.black;

    //Texture = base or from children renderers
    public Texture texture;

    //Blending time one direction one way
    public float blendingTime = 1.0f;

    //Timebetween two blends
    public float timeBetweenBlending = 1.0f;

    AnimationCurve curve;

    List<Keyframe> keyFrames = new List<Keyframe>();

    Renderer[] renderers;
    void Start()
    {        
        //Setting up the animation curve for the blending
        curve = AnimationCurve.Linear(0f, 0f, blendingTime, 1f);

        // With blendingTime 1 and timeBetweenBlending 1 the keys become
        // (0,0),(1,1),(2,1),(3,0),(4,0): fade in, hold, fade out, hold.
        keyFrames.AddRange(curve.keys);
        curve = AnimationCurve.Linear(blendingTime + timeBetweenBlending, 1f, blendingTime + timeBetweenBlending + blendingTime, 0f);
        keyFrames.AddRange(curve.keys);
        curve = AnimationCurve.Linear(blendingTime + timeBetweenBlending + blendingTime, 0f, blendingTime + timeBetweenBlending + blendingTime + timeBetweenBlending, 0f);
        // Only the end key is taken, because its start key would duplicate the (3,0) key already
        // added.
        keyFrames.Add(curve.keys[1]);

        curve = new AnimationCurve(keyFrames.ToArray());

        renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {                                   

            // Read the texture before the material is replaced, or it is lost.
            Texture t = renderers[i].material.mainTexture;

            //Setting the shader and properties for the blending
            renderers[i].material = new Material(shader);
            renderers[i].material.SetColor("_Color0", color1);
            renderers[i].material.SetColor("_Color1", color2);
            // The queue is view-space depth times 10000, so a depth of 0.25 gives queue 2500.
            // Farther renderers get a higher queue.
            renderers[i].material.renderQueue = (int)(Mathf.Abs((Camera.main.worldToCameraMatrix * renderers[i].gameObject.transform.position).z) * 10000);

            if (t != null)
                renderers[i].material.SetTexture("_MainTex", t);
            else
                renderers[i].material.SetTexture("_MainTex", texture);
        }
    }

    void FixedUpdate()
    {

        if (renderers != null)
        {
            // The queue is recomputed every step as the camera moves. Time wraps at 2 *
            // (blendingTime + timeBetweenBlending), the time of the last curve key.
            foreach (Renderer r in renderers)
            {
                //modifying the render queue to adjust transparency blending
                r.material.renderQueue = (int)(Mathf.Abs((Camera.main.worldToCameraMatrix * r.gameObject.transform.position).z) * 10000);

                //Uses the animation curve to set the right blending factor for each frame
                r.material.SetFloat("_Blending", (float)curve.Evaluate(Time.time % (blendingTime + timeBetweenBlending + (blendingTime + timeBetweenBlending)))); 
            }
        }
    }

}
