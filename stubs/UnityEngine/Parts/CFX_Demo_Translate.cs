// Stand-in for Cartoon FX's CFX_Demo_Translate demo script: the game only turns it off (enabled).
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour { }
