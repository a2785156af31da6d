/*
 * Marks which collidable objects a camera can actually see by casting rays, then exports the ones
 * it never saw. Awake takes the Camera on the same object, limits its far plane to 55 units and
 * sets ambient light to black. Each Update sweeps a grid of rays over the field of view and
 * records the instance id of every object hit, clearing that object's material textures the first
 * time it is hit. The visibleObjects list grows across frames, so the more the camera moves
 * around, the more objects count as seen. Pressing F2 writes the ids of mesh renderers with
 * colliders that were never recorded to a text file.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using UnityEngine;

public class VisibilityCheck : MonoBehaviour
{
    Camera myCamera;
    /// <summary>
    /// Ids are added and never removed, so an object counts as seen once any ray in any frame has
    /// reached it.
    /// </summary>
    List<int> visibleObjects = new List<int>();

    void Awake()
    {
        myCamera = this.GetComponent<Camera>();
        // The far clip distance is also the ray length below, so objects more than 55 units from
        // the camera are never recorded.
        myCamera.farClipPlane = 55;
        RenderSettings.ambientLight = Color.black;
    }

    void Update()
    {
        if (myCamera != null)
        {
            float fov = myCamera.fieldOfView;
            float distance = myCamera.farClipPlane;
            Transform camTransform = this.transform;

            // Both loops step 2 degrees across the vertical field of view, which is used for yaw
            // as well as pitch. With a 60 degree view each loop runs from -30 up to 28, giving 30
            // by 30 = 900 rays per frame.
            for (float j = -fov / 2; j < fov / 2; j += 2)
            {
                for (float i = -fov / 2; i < fov / 2; i += 2)
                {
                    Quaternion rRot = Quaternion.Euler(i, j, 0);
                    Ray ray = new Ray(camTransform.position, (camTransform.rotation * rRot * Vector3.forward).normalized);
                    // RaycastAll returns hits in no guaranteed order, so they are sorted nearest
                    // first. That lets the loop below stop at the first opaque surface.
                    RaycastHit[] info = Physics.RaycastAll(ray, distance).OrderBy(h => h.distance).ToArray();

                    if (info.Length > 0)
                    {
                        Vector3 p = Vector3.zero;
                        foreach (RaycastHit ih in info)
                        {
                            if (ih.transform.GetComponent<Renderer>())
                            {
                                bool check = false;
                                Material[] ms = ih.transform.GetComponent<Renderer>().sharedMaterials;
                                for (int k = 0; k < ms.Length; k++)
                                {
                                    string name = ms[k].shader.name;
                                    // check ends true if any material uses a shader whose name
                                    // contains Transparent or Particle. Such a surface lets the
                                    // ray carry on to the hits behind it.
                                    check = name.Contains("Transparent") || name.Contains("Particle");
                                    if (check) break;
                                }

                                int insid = ih.collider.gameObject.GetInstanceID();
                                if (!visibleObjects.Contains(insid))
                                {
                                    visibleObjects.Add(insid);
                                    // Remove texture contents here..
                                    for (int k = 0; k < ih.transform.GetComponent<Renderer>().materials.Length; k++)
                                    {
                                        ih.transform.GetComponent<Renderer>().materials[k].mainTexture = null;
                                    }
                                }

                                p = ih.point;
                                // Hits are sorted nearest first, so this is the first opaque hit.
                                if (!check) break;
                            }
                        }

                        Debug.DrawLine(camTransform.position, p, Color.green);
                    }
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.F2))
        {
            // Export list of renderers..
            StringBuilder sb = new StringBuilder();
            int o = 0;

            MeshRenderer[] all = Object.FindObjectsOfType<MeshRenderer>();

            for (int i = 0; i < all.Length; i++)
            {
                int insid = all[i].gameObject.GetInstanceID();
                if (!visibleObjects.Contains(insid))
                {
                    // Rays can only hit colliders, so a mesh without one could never be recorded.
                    // It is left out of the export.
                    if (all[i].GetComponent<Collider>() == null) continue;

                    // A comma goes only between entries, giving text such as 12,34,56 with no
                    // trailing separator.
                    if(o > 0) sb.Append(",");
                    sb.Append(insid);
                    o++;
                }
            }

            Debug.Log(o + " Objects Collected...");
            File.WriteAllText(Path.Combine(Application.dataPath, "ObjectsToDelete.txt"), sb.ToString());
        }
    }
}
