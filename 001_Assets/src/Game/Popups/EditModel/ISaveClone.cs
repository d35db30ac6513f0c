/*
 * Implementers save a clone into the army given by id and name.
 */
namespace Game.Popups.EditModel
{
    public interface ISaveClone
    {
        void SaveClone(int armyId, string armyName);
    }
}
