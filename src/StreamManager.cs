/*
 * Inspector holder that exposes its serialized player data, stream categories and config through
 * read-only properties.
 */
using UnityEngine;

public class StreamManager : MonoBehaviour
{
    [Header("Data")]
    [SerializeField] private PlayerData playerData;
    [SerializeField] private StreamCategories streamCategories;
    [SerializeField] private GameConfigData gameConfigData;
    
    public PlayerData PlayerData => playerData;
    public GameConfigData GameConfigData => gameConfigData;
    public StreamCategories StreamCategories => streamCategories;
}
