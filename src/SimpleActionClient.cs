/*
 * Concrete subclass of AbstractActionClient that adds no members of its own.
 */
using ExitGames.Client.Photon;

using UnityEngine;




public class SimpleActionClient : AbstractActionClient
{

}
