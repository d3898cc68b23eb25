/*
 * Declares SetVibration, a static method taking a float amount, on a static class.
 */
namespace Oxenfree
{
    using UnityEngine;
    using InControl;

    public static class ControllerVibration
    {

        public static void SetVibration(float amt)
        {
   
        }
    }
}
