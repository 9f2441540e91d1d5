/*
 * Photon callback component with empty Start and Update, adding no behaviour.
 */
using Photon.Pun;
using UnityEngine;

public class GameSystem : MonoBehaviourPunCallbacks
{
    public void Start()
    {
    }
    void Update()
    {
    }

}
