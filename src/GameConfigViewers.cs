[System.Serializable]
public class GameConfigViewers
{
}
