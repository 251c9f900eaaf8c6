using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelnoVan
{
    // Freezes play while the game is paused without touching Time.timeScale, since the options
    // panels opened from the pause menu wait on scaled time. Only the GameManager, the main camera
    // (with the UI) and the EventSystem keep running; resuming gives back exactly what was frozen.
    public class PauseController : MonoBehaviour
    {
        private readonly List<Rigidbody> frozenBodies = new List<Rigidbody>();
        private readonly List<Vector3> frozenVelocities = new List<Vector3>();
        private readonly List<Vector3> frozenAngularVelocities = new List<Vector3>();
        private readonly List<Behaviour> disabledBehaviours = new List<Behaviour>();

        public void ActivatePauseProtocol()
        {
            foreach (Rigidbody body in FindObjectsOfType<Rigidbody>())
            {
                if (!body.isKinematic)
                {
                    frozenBodies.Add(body);
                    frozenVelocities.Add(body.velocity);
                    frozenAngularVelocities.Add(body.angularVelocity);
                    body.velocity = Vector3.zero;
                    body.angularVelocity = Vector3.zero;
                    body.isKinematic = true;
                }
            }

            Camera cam = Camera.main;
            EventSystem eventSystem = FindObjectOfType<EventSystem>();
            Transform camRoot = cam ? cam.transform.root : null;
            Transform eventRoot = eventSystem ? eventSystem.transform.root : null;

            List<Behaviour> behaviours = new List<Behaviour>(FindObjectsOfType<Animator>());
            behaviours.AddRange(FindObjectsOfType<MonoBehaviour>());

            foreach (Behaviour behaviour in behaviours)
            {
                Transform root = behaviour.transform.root;
                if (behaviour.enabled && root != transform.root && root != camRoot && root != eventRoot)
                {
                    behaviour.enabled = false;
                    disabledBehaviours.Add(behaviour);
                }
            }
        }

        public void DeactivatePauseProtocol()
        {
            // Anything destroyed while paused (e.g. by a scene change) is skipped.
            for (int i = 0; i < frozenBodies.Count; i++)
            {
                if (frozenBodies[i])
                {
                    frozenBodies[i].isKinematic = false;
                    frozenBodies[i].velocity = frozenVelocities[i];
                    frozenBodies[i].angularVelocity = frozenAngularVelocities[i];
                }
            }

            foreach (Behaviour behaviour in disabledBehaviours)
            {
                if (behaviour)
                {
                    behaviour.enabled = true;
                }
            }

            frozenBodies.Clear();
            frozenVelocities.Clear();
            frozenAngularVelocities.Clear();
            disabledBehaviours.Clear();
        }
    }
}
