/*
 * Plays one legacy Animation clip forward each time the panel is enabled and backward from its end
 * when PlayClose is called. OnEnded sets status and OnDisable clears it. If OnStart runs while
 * status is set, the panel deactivates itself, which also clears status for the next opening.
 */
using UnityEngine;

namespace UI
{
    public class UIPanelExpansionAnimation : MonoBehaviour
    {
        [SerializeField] private Animation animationComponent;

        [SerializeField] private AnimationClip clip;
        
        public bool status = false;

        public void OnStart()
        {
            if (status)
            {
                gameObject.SetActive(false);
            }
        }

        public void OnEnded()
        {
            status = true;
        }

        public void PlayClose()
        {
            PlayBackward();
        }

        private void PlayForward()
        {
            // The clip's AnimationState is shared with PlayBackward, which leaves its speed at -1,
            // so the speed is put back to 1 before playing forward.
            animationComponent[clip.name].speed = 1;
            animationComponent.Play(clip.name);
        }

        private void PlayBackward()
        {
            animationComponent[clip.name].speed = -1;
            // Playing at speed -1 from time 0 would end at once, so the state is moved to the
            // clip's end first.
            animationComponent[clip.name].time = animationComponent[clip.name].length;
            animationComponent.Play(clip.name);
        }

        /// <summary>
        /// Clearing status here means the next enable opens normally instead of being hidden by
        /// OnStart.
        /// </summary>
        private void OnDisable()
        {
            //Reset
            status = false;
        }

        private void OnEnable()
        {
            PlayForward();
        }
    }
}
