/*
 * Collects shared LocalizableString instances as static readonly fields, one per key, so screens
 * and services refer to text by field instead of repeating key strings. Keys are either numeric
 * strings or upper-case names, passed unchanged to the constructor. In this code, callers either
 * call Localize on a field, as the registration and room list code do, or pass the field itself
 * into a prompt model.
 */
using Framework.Text;


namespace Game.Languages
{
	public static class Words
	{
		/// <summary>
		/// Being static readonly, each field is created once with the class and cannot be
		/// reassigned; editing a key here changes it for every caller that shares the field.
		/// </summary>
		public static readonly LocalizableString exit = new LocalizableString("8");
		public static readonly LocalizableString rolled = new LocalizableString("10");
		public static readonly LocalizableString left = new LocalizableString("11");
		public static readonly LocalizableString joined = new LocalizableString("12");
		public static readonly LocalizableString name = new LocalizableString("26");
		public static readonly LocalizableString length = new LocalizableString("31");
		public static readonly LocalizableString width = new LocalizableString("32");
		public static readonly LocalizableString areYouSureDeleteModel = new LocalizableString("45");
		public static readonly LocalizableString areYouSureDeleteArmy = new LocalizableString("46");
		/// <summary>
		/// Field names come in two styles, camelCase and upper case, and the upper-case fields use
		/// their own name as key; both styles are built the same way.
		/// </summary>
		public static readonly LocalizableString ARE_YOU_SURE_CLONE_ARMY = new LocalizableString("ARE_YOU_SURE_CLONE_ARMY");
		
		/// <summary>
		/// Of the fields that follow, usernameAlreadyUsed, emailAlreadyUsed,
		/// fillAllRegistrationFields, useProperEmail and error are the ones RegisterVM shows in its
		/// prompts.
		/// </summary>
		public static readonly LocalizableString usernameAndPassWrong = new LocalizableString("47");
		
		public static readonly LocalizableString playField = new LocalizableString("101");
		public static readonly LocalizableString gaveFullPermissionsToPlay = new LocalizableString("112");
		public static readonly LocalizableString army = new LocalizableString("165");
		public static readonly LocalizableString randomDirectionIs = new LocalizableString("259");
		public static readonly LocalizableString andHit = new LocalizableString("260");
		public static readonly LocalizableString sureMapDelete = new LocalizableString("279");
		public static readonly LocalizableString usernameAlreadyUsed = new LocalizableString("303");
		public static readonly LocalizableString emailAlreadyUsed = new LocalizableString("304");
		public static readonly LocalizableString register = new LocalizableString("305");
		public static readonly LocalizableString fillAllRegistrationFields = new LocalizableString("357");
		/// <summary>
		/// Shown by ActiveRoomsService when listing rooms fails.
		/// </summary>
		public static readonly LocalizableString unexpectedServerError = new LocalizableString("369");
		public static readonly LocalizableString warnRemoveSelectedPieces = new LocalizableString("379");
		public static readonly LocalizableString pleaseEnterAName = new LocalizableString("383");
		public static readonly LocalizableString pleaseAddModelPieces = new LocalizableString("384");
		public static readonly LocalizableString useProperEmail = new LocalizableString("387");
		public static readonly LocalizableString error = new LocalizableString("399");
		public static readonly LocalizableString amount = new LocalizableString("412");
		public static readonly LocalizableString all = new LocalizableString("415");
		public static readonly LocalizableString saveOnSlot = new LocalizableString("427");
		public static readonly LocalizableString loadSlot = new LocalizableString("428");
		public static readonly LocalizableString mustRegister = new LocalizableString("430");
		public static readonly LocalizableString congratsPro = new LocalizableString("431");
		public static readonly LocalizableString mapsSlotsFilled = new LocalizableString("432");
		public static readonly LocalizableString wouldYouLikeToExit = new LocalizableString("444");
		public static readonly LocalizableString sureResetMap = new LocalizableString("450");
		
		/// <summary>
		/// Multiplayer authentication and join error texts, keyed by their own names.
		/// </summary>
		public static readonly LocalizableString MULTIPLAYER_ERROR_AUTH = new LocalizableString("MULTIPLAYER_ERROR_AUTH");
		public static readonly LocalizableString MULTIPLAYER_ERROR_JOIN = new LocalizableString("MULTIPLAYER_ERROR_JOIN");
		
		/// <summary>
		/// Each key below equals its field name.
		/// </summary>
		public static readonly LocalizableString MOVE = new LocalizableString("MOVE");
		public static readonly LocalizableString ROTATION = new LocalizableString("ROTATION");
		public static readonly LocalizableString UNDO = new LocalizableString("UNDO");
		public static readonly LocalizableString INVITE = new LocalizableString("INVITE");
		public static readonly LocalizableString GRANT_PERMISSION = new LocalizableString("GRANT_PERMISSION");
		public static readonly LocalizableString MODELS_NOT_SYNC = new LocalizableString("MODELS_NOT_SYNC");
		public static readonly LocalizableString SURE_DELETE_MATCH = new LocalizableString("SURE_DELETE_MATCH");
		public static readonly LocalizableString TOO_MANY_ARMIES = new LocalizableString("TOO_MANY_ARMIES");
		public static readonly LocalizableString TOO_MANY_MODELS = new LocalizableString("TOO_MANY_MODELS");
		/// <summary>
		/// SUCCESS and REGISTRATION_SUCCESS are passed to MessagePromptModel as fields, without a
		/// Localize call.
		/// </summary>
		public static readonly LocalizableString SUCCESS = new LocalizableString("SUCCESS");
		public static readonly LocalizableString REGISTRATION_SUCCESS = new LocalizableString("REGISTRATION_SUCCESS");
		public static readonly LocalizableString SUCCESS_CLONE = new LocalizableString("SUCCESS_CLONE");
		public static readonly LocalizableString CLONED = new LocalizableString("CLONED");
	}
}
