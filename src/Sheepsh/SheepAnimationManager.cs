/*
 * Feeds the sheep's Animator each frame from its movement: full 3D speed drives "Speed", and
 * "InAir" is set while the sheep is falling or shoved out of control.
 */
using UnityEngine;

namespace Sheepsh
{
    public class SheepAnimationManager : MonoBehaviour
    {

        private CharacterMovement MovementComp;
        private Animator SheepAnimator;

        // Use this for initialization
        void Start()
        {
            MovementComp = GetComponent<CharacterMovement>();
            SheepAnimator = GetComponentInChildren<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            SheepAnimator.SetFloat("Speed", MovementComp.GetVelocity().magnitude);
            SheepAnimator.SetBool("InAir", MovementComp.isFalling() || MovementComp.OutOfControl);
        }
    }
}
