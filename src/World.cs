/*
 * Hides or shows every WorldObject by its distance to the player and chooses the interaction
 * prompt, at most twice per second. Start collects all WorldObjects once and hides those marked
 * destroyOnStart. LateUpdate then, once CULL_TIME has passed, toggles the objects and sets
 * Player.interactableWorldObject and the prompt text. getHeight supplies terrain height for
 * placement.
 */
using System;
using UnityEngine;
using TMPro;

public class World : MonoBehaviour{
    public const int WORLD_SIZE_X = 2000;
    public const int WORLD_SIZE_Y = 2000;
    private WorldObject[] objects;

    private float lastCullTime;
    private const float CULL_TIME = 0.5f;

    public static World Instance {get; private set;}

    private void Awake() {
        Instance = this;
    }

    private TMP_Text objectInteractMessage;
    private void Start() {
        objects = UnityEngine.Object.FindObjectsOfType<WorldObject>();
        objectInteractMessage = UIManager.Instance.objectInteractMessage;

        for(int i = 0; i< objects.Length; i++){
            if(objects[i].destroyOnStart){
                objects[i].gameObject.SetActive(false);
            }
        }

        // Starting the timer here delays the first cull by CULL_TIME.
        lastCullTime = Time.time;
    }

    void LateUpdate(){

        if(GroundItemManager.InteractingWithItem){
            objectInteractMessage.text = "";
            // Returns before the timer check, so lastCullTime is not reset and a cull runs on the
            // first frame after the interaction ends, if CULL_TIME has passed.
            return;
        }

        if (Time.time - lastCullTime > CULL_TIME) {

            if(Player.Instance != null){
                bool messageSet = false;
                for(int i = 0; i<objects.Length; i++){
                    
                    float distance = Vector3.Distance(objects[i].transform.position, Player.Instance.transform.position);
                    
                    // Large objects are never hidden by distance, and destroyOnStart objects are
                    // never reactivated.
                    if(distance > Config.RENDER_DISTANCE && !objects[i].largeObject){
                        objects[i].gameObject.SetActive(false);
                    }else if(!objects[i].destroyOnStart){
                        objects[i].gameObject.SetActive(true);
                    }

                    // The first interactable in range, in array order, wins. Out-of-range ones
                    // before it clear the prompt but leave messageSet false, so a later in-range
                    // one can still set it.
                    if(!messageSet){
                        if(objects[i].interactiable){
                            if(distance < objects[i].interactDistance){
                                messageSet = true;
                                
                                Player.Instance.interactableWorldObject = objects[i].gameObject;
                                
                                if(objectInteractMessage != null){
                                    objectInteractMessage.text = InputMessageHandler.Instance.Interpolate(objects[i].interactMessage ?? "");
                                }
                                
                            }else{
                                Player.Instance.interactableWorldObject = null;
                                if(objectInteractMessage != null){
                                    objectInteractMessage.text = "";
                                }
                            }
                        }
                    }
                }
            }

            lastCullTime = Time.time;
        }
    }

    public float getHeight(Vector3 position){
              
        Terrain terrain = Misc.GetClosestCurrentTerrain(position);
        // Height of the terrain that Misc.GetClosestCurrentTerrain picks, sampled at the
        // position's x and z.
        return terrain.SampleHeight(position);
    }

}
