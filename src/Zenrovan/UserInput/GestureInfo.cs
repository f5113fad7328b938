using UnityEngine;
using System.Collections.Generic;

namespace Zenrovan.UserInput {
    public class GestureInfo {

        //if the gesture was detected
        public bool monitoring;
        //Extra information that we want to save about the gesture
        public Dictionary<int,object> information = new Dictionary<int,object> ();
        //The touches making up the gesture
        public List<TouchInfo> touches = new List<TouchInfo> ();

        public GestureInfo (string name) {
            this.name = name;
        }

        //The name
        public string name { get; set; }

        //Sets the touch info
        public void Set (params TouchInfo [] touches) {
            this.touches = new List<TouchInfo> (touches);
        }

    }
}
