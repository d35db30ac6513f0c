/*
 * Serialized wrapper carrying a single maps_count integer.
 */
namespace Game.Data
{
    public class MapsCount
    {
        public int maps_count;
    }
}
