using UnityEngine;


namespace Sheepsh
{
    /// <summary>
    /// Marker component used to identify sheep; Name is not read here.
    /// </summary>
    public class Sheep : MonoBehaviour
    {

        public string Name = "<unnamed>";


        // Use this for initialization
        void Start()
        {
        }
    }

}
