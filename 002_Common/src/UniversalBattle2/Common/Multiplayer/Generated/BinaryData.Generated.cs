// AUTO-GENERATED

using System;
using System.Collections.Generic;
using Framework.Common.Data;
using Framework.Common.Mvvm;
using Game.Common.BinaryData;
using Game.Common.Data;

namespace Game.Common.BinaryData.Generated
{
	public class GameBinaryDataConverterGeneratedParsers : IBinaryDataConverterGenerated
	{
		public Dictionary<Type, IBinaryDataParser> Parsers { get; } = new Dictionary<Type, IBinaryDataParser>();
		public GameBinaryDataConverterGeneratedParsers() 
		{
			Parsers.Add(typeof(ElementBinaryData), new Binary_ElementBinaryData());
			Parsers.Add(typeof(ElementPositionBinaryData), new Binary_ElementPositionBinaryData());
			Parsers.Add(typeof(ElementsListBinaryData), new Binary_ElementsListBinaryData());
			Parsers.Add(typeof(ElementsPositionsListBinaryData), new Binary_ElementsPositionsListBinaryData());
			Parsers.Add(typeof(ListIntBinaryData), new Binary_ListIntBinaryData());
			Parsers.Add(typeof(RoomData), new Binary_RoomData());
			Parsers.Add(typeof(PlayerBasicData), new Binary_PlayerBasicData());
			Parsers.Add(typeof(DiceRollData), new Binary_DiceRollData());
			Parsers.Add(typeof(DiceRollsList), new Binary_DiceRollsList());
		}
	}
	public class Binary_ElementBinaryData : BinaryDataParser<ElementBinaryData>
	{
		public override void Parse(BinaryDataConverter c, ElementBinaryData o) 
		{
			o.userId = c.GetInt(o.userId);
			o.uniqueId = c.GetInt(o.uniqueId);
			o.modelId = c.GetInt(o.modelId);
			o.elementType = c.GetByte(o.elementType);
			o.x = c.GetFloat(o.x);
			o.y = c.GetFloat(o.y);
			o.rotation = c.GetFloat(o.rotation);
			o.name = c.GetString(o.name);
			o.info = c.GetString(o.info);
			o.extra = c.GetString(o.extra);
			o.hidden = c.GetInt(o.hidden);
			o.activated = c.GetInt(o.activated);
			o.width = c.GetFloat(o.width);
			o.length = c.GetFloat(o.length);
			if (o.ElementType == ElementType.Container) 
			{
				o.containerColumns = c.GetInt(o.containerColumns);
				o.containerRows = c.GetInt(o.containerRows);
				o.containerFormationSpace = c.GetFloat(o.containerFormationSpace);
			} else  { 
				o.pivot_x = c.GetFloat(o.pivot_x);
				o.pivot_y = c.GetFloat(o.pivot_y);
				o.texture_width = c.GetInt(o.texture_width);
				o.texture_height = c.GetInt(o.texture_height);
				o.image_scale = c.GetFloat(o.image_scale);
				o.version = c.GetInt(o.version);
			}
			if (o.ElementType == ElementType.Model || o.ElementType == ElementType.Tool) 
			{
				o.base_shape = c.GetInt(o.base_shape);
				o.containerUniqueId = c.GetInt(o.containerUniqueId);
				o.wounds = c.GetInt(o.wounds);
			}
		}
	}
	public class Binary_ElementPositionBinaryData : BinaryDataParser<ElementPositionBinaryData>
	{
		public override void Parse(BinaryDataConverter c, ElementPositionBinaryData o) 
		{
			o.uniqueId = c.GetInt(o.uniqueId);
			o.x = c.GetFloat(o.x);
			o.y = c.GetFloat(o.y);
			o.rotation = c.GetFloat(o.rotation);
		}
	}
	public class Binary_ElementsListBinaryData : BinaryDataParser<ElementsListBinaryData>
	{
		public override void Parse(BinaryDataConverter c, ElementsListBinaryData o) 
		{
			o.elements = c.GetListT(_parser, o.elements);
		}
	}
	public class Binary_ElementsPositionsListBinaryData : BinaryDataParser<ElementsPositionsListBinaryData>
	{
		public override void Parse(BinaryDataConverter c, ElementsPositionsListBinaryData o) 
		{
			o.elements = c.GetListT(_parser, o.elements);
		}
	}
	public class Binary_ListIntBinaryData : BinaryDataParser<ListIntBinaryData>
	{
		public override void Parse(BinaryDataConverter c, ListIntBinaryData o) 
		{
			o.ints = c.GetListInt(o.ints);
		}
	}
	public class Binary_RoomData : BinaryDataParser<RoomData>
	{
		public override void Parse(BinaryDataConverter c, RoomData o) 
		{
			o.name = c.GetString(o.name);
			o.password = c.GetString(o.password);
			o.roomCreatedBy = c.GetString(o.roomCreatedBy);
			o.isLobby = c.GetBool(o.isLobby);
			o.autoincrementModelId = c.GetInt(o.autoincrementModelId);
			o.players = c.GetListT(_parser, o.players);
			o.elements = c.GetListT(_parser, o.elements);
			o.groundId = c.GetInt(o.groundId);
			o.groundWidth = c.GetInt(o.groundWidth);
			o.groundHeight = c.GetInt(o.groundHeight);
			o.mapLocked = c.GetBool(o.mapLocked);
		}
	}
	public class Binary_PlayerBasicData : BinaryDataParser<PlayerBasicData>
	{
		public override void Parse(BinaryDataConverter c, PlayerBasicData o) 
		{
			o.id = c.GetInt(o.id);
			o.username = c.GetString(o.username);
			o.rank = c.GetInt(o.rank);
			o.isSpectator = c.GetBool(o.isSpectator);
		}
	}
	public class Binary_DiceRollData : BinaryDataParser<DiceRollData>
	{
		public override void Parse(BinaryDataConverter c, DiceRollData o) 
		{
			o.userId = c.GetInt(o.userId);
			o.faces = c.GetInt(o.faces);
			o.results = c.GetListInt(o.results);
		}
	}
	public class Binary_DiceRollsList : BinaryDataParser<DiceRollsList>
	{
		public override void Parse(BinaryDataConverter c, DiceRollsList o) 
		{
			o.diceRolls = c.GetListT(_parser, o.diceRolls);
		}
	}
}
