/*
 * Keeps table elements in drawing order. A list position becomes the sorting order of each
 * ModelOnTable during the next LateUpdate after a resort is flagged. MoveOnTop puts an element at
 * the end of the list, giving it the highest order. Awake flags a resort so the first frame sorts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Table
{
    public class ElementsPlane : MonoBehaviour
    {
        public bool ScheduleResort { get; set; }

        private void Awake()
        {
            ScheduleResort = true;
        }

        public List<ElementOnTable> Elements { get; } = new List<ElementOnTable>();

        public void MoveOnTop(ElementOnTable element)
        {
            var index = Elements.IndexOf(element);
            if (index > -1)
            {
                Elements.RemoveAt(index);
                Elements.Add(element);
                ScheduleResort = true;
            }
        }

        public void Delete(ElementOnTable element)
        {
            Elements.Remove(element);
        }

        private void LateUpdate()
        {
            if (ScheduleResort)
            {
                ScheduleResort = false;
                for (var i = 0; i < Elements.Count; i++)
                {
                    var modelOnTable = Elements[i] as ModelOnTable;
                    // Unity's object bool check skips entries that are not ModelOnTable. They keep
                    // their index, so the orders of the others are unchanged.
                    if (modelOnTable)
                    {
                        modelOnTable.SetSortingOrder(i);
                    }
                }
            }
        }
    }
}
