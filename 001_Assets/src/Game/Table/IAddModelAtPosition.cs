/*
 * Implementers place the given model data at a 2D drop position.
 */
using Game.Data;
using UnityEngine;

namespace Game.Table
{
    public interface IAddModelAtPosition
    {
        void AddModel(ModelDataModel model, Vector2 dropPosition);
    }
}
