public enum EntityType
{
    Default,
    Player,
    Enemy
}
