/*
 * Abstract base for track areas the player presses on: subclasses build their UI element and
 * compute accuracy, and OnPress passes the accuracy on to that element when one is assigned.
 */
using UnityEngine;


namespace OBRIFEN
{
    public abstract class InputArea : MonoBehaviour
    {
        public MonsterTrackUIElement userInterfaceElement;

        public abstract void Initialize3DVisualization();

        public abstract float GetAccuracy(MonsterMain mm);

        public virtual void OnPress(float acc)
        {
            if (userInterfaceElement)
            {
                userInterfaceElement.OnPress(acc);
            }
        }

        public virtual void Start()
        {

        }

        public virtual void Update()
        {

        }
    }
}
