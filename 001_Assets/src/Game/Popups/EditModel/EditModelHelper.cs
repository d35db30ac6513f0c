/*
 * Static helpers that map between a model's parsed piece positions and the Unity transforms that
 * show them, and that group a piece's child transforms for coloring. Piece slots are children of a
 * container whose sibling order matches the modelPiecePositions array, which lets lookups run in
 * both directions. Recognised part names come from a lazily built, case-insensitive table mapping
 * names to localizable strings.
 */
using Framework.Text;
using Game.Data;
using Game.Languages;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Popups.EditModel
{
    public static class EditModelHelper
    {
        /// <summary>
        /// Built on first access through PiecesNames and null until then.
        /// </summary>
        private static Dictionary<string, LocalizableString> _piecesNames;
         
        /// <summary>
        /// Returns the piece itself as the first group. Next comes one single-item group for each
        /// child whose full name is a known part, then one group for each known prefix, collecting
        /// children named like prefix_suffix. Example: children Armor, Tattoo_1, Tattoo_2 and Foo_1
        /// give [piece], [Armor], [Tattoo_1, Tattoo_2]; Foo_1 is skipped because Foo is not a known
        /// part.
        /// </summary>
        public static List<List<Transform>> GetColoringPieceTransformGroups(Transform pieceTransform)
        {
            List<List<Transform>> result = new List<List<Transform>>();

            result.Add(new List<Transform>() { pieceTransform });

            Dictionary<string, List<Transform>> groups = new Dictionary<string, List<Transform>>();            
            for (int i = 0; i < pieceTransform.childCount; i++)
            {
                Transform child = pieceTransform.GetChild(i);
                string childName = child.name;
                if (PiecesNames.ContainsKey(childName))
                {
                    result.Add(new List<Transform>() { child });
                }
                else
                {
                    // Split keeps the whole name when there is no underscore, so an unknown name
                    // without one is dropped here as well; matching is case-insensitive through
                    // the table's comparer.
                    childName = childName.Split("_")[0];
                    if (PiecesNames.ContainsKey(childName))
                    {
                        if (!groups.ContainsKey(childName))
                        {
                            groups.Add(childName, new List<Transform>());
                        }
                        groups[childName].Add(child);
                    }                    
                }                
            }
            // Prefix groups are appended after all exact-name groups, so a child named Armor and
            // one named Armor_2 end up in separate groups.
            foreach (var kv in groups) result.Add(kv.Value);
            return result;
        }

        /// <summary>
        /// The piece's index in modelPiecePositions is used as the sibling index of its slot under
        /// piecesContainer. The displayed piece is the slot's first child, or null when the slot is
        /// empty.
        /// </summary>
        public static Transform GetPieceTransformByModel(ModelDataModel model, ModelPiecePositionModel piecePositionModel, Transform piecesContainer)
        {
            var pieceIndex = Array.IndexOf(model.parsedCode.modelPiecePositions, piecePositionModel);
            var pieceSlot = piecesContainer.GetChild(pieceIndex);

            if(pieceSlot.childCount > 0)
            {
                return pieceSlot.GetChild(0);
            }
            return null;
        }

        public static ModelPiecePositionModel GetPieceModelByTransform(ModelDataModel model, Transform t)
        {
            // Reverse of GetPieceTransformByModel: t must be the piece placed directly inside its
            // slot, because the slot's sibling index is the array index.
            return model.parsedCode.modelPiecePositions[t.parent.GetSiblingIndex()];
        }

        /// <summary>
        /// Finds the layer entry whose n equals the transform's name and appends a new one to
        /// piecePosition.layers when none exists, so calling this mutates the piece data. It then
        /// sets i to the name of the first active child of the layer transform; with no active
        /// child, i is left unchanged.
        /// </summary>
        public static LayerNameIndexColor GetLayerNameIndexColor(ModelPiecePositionModel piecePosition, Transform layerTransform)
        {
            LayerNameIndexColor result = null;
            foreach (var layer in piecePosition.layers)
            {                
                if( layer.n == layerTransform.name )
                {                    
                    result = layer;
                    break; 
                }
            }                        
            if(result == null)
            {                
                result = new LayerNameIndexColor();
                piecePosition.layers.Add(result);
            }

            result.n = layerTransform.name;            
            for (var i = 0; i < layerTransform.childCount; i++)
            {
                if (layerTransform.GetChild(i).gameObject.activeSelf)
                {
                    result.i = layerTransform.GetChild(i).name;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Every read goes through InitializePiecesNames first, so callers never get null.
        /// </summary>
        public static Dictionary<string, LocalizableString> PiecesNames
        {
            get
            {
                InitializePiecesNames();
                return _piecesNames;
            }
        }
        private static void InitializePiecesNames()
        {
            if (_piecesNames == null)
            {                                
                // The ignore-case comparer lets names such as armor or ARMOR match these keys.
                _piecesNames = new Dictionary<string, LocalizableString>(StringComparer.InvariantCultureIgnoreCase);
                _piecesNames.Add("Harness", new LocalizableString("57"));
                _piecesNames.Add("Color", new LocalizableString("58"));
                _piecesNames.Add("Armor", new LocalizableString("59"));
                _piecesNames.Add("Tattoo", new LocalizableString("61"));
                _piecesNames.Add("Shape", new LocalizableString("62"));
                _piecesNames.Add("Blood", new LocalizableString("154"));
                _piecesNames.Add("Cannon", new LocalizableString("184"));
                _piecesNames.Add("Legs", new LocalizableString("198"));
                _piecesNames.Add("Hair", new LocalizableString("199"));
                _piecesNames.Add("Cloak", new LocalizableString("200"));
                _piecesNames.Add("Horns", new LocalizableString("203"));
                _piecesNames.Add("Wings", new LocalizableString("208"));
                _piecesNames.Add("Top", new LocalizableString("286"));
                _piecesNames.Add("Head", new LocalizableString("298"));
                _piecesNames.Add("Tail", new LocalizableString("294"));
                _piecesNames.Add("Skin", new LocalizableString("382"));
                _piecesNames.Add("Filter", new LocalizableString("388"));
                _piecesNames.Add("Fangs", new LocalizableString("393"));
                _piecesNames.Add("Eyes", new LocalizableString("417"));
                _piecesNames.Add("Torso", new LocalizableString("418"));
                _piecesNames.Add("Body", new LocalizableString("419"));
                _piecesNames.Add("Shadow", new LocalizableString("426"));
            }
        }
    }
}
