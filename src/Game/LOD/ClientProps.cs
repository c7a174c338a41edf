/*
 * Serializable settings object carrying a single boolean, AsyncUIScreenLoadingInGarage.
 */
namespace Game.LOD
{
  [System.Serializable]
  public class ClientProps 
  {
    public bool AsyncUIScreenLoadingInGarage;
  }
}
