using UnityEngine;


public partial class StageData : MonoBehaviour
{
}
