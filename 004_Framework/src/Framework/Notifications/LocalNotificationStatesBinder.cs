using Framework.Common;
using Framework.Mvvm;
using Framework.Text;
using UnityEngine;

namespace Framework.Notifications
{
    /// <summary>
    /// Sets a local notification when a trigger occurs.
    /// 
    /// 'Update' flag is used to set if the notification has to be overriden or should be ignored if there is one already.
    /// </summary>
    public class LocalNotificationStatesBinder : StatesBinder<LocalNotificationStatesBinder.Properties>
    {
        /// <summary>
        /// Title and text are localized when the properties fire, so the notification carries the
        /// language active at that moment. DefaultString is passed alongside each key.
        /// </summary>
        protected override void OnProperties(Properties properties)
        {
            // Id, Seconds and Update are passed through unchanged. Update decides whether an
            // existing notification under the same Id is overridden or the new one is ignored.
            Locator.Get<NotificationsService>().SetLocalNotification(
                properties.Id,
                Locator.Get<ILocalizationService>().Localize(properties.Title.LocalizationKey, properties.Title.DefaultString),
                Locator.Get<ILocalizationService>().Localize(properties.Text.LocalizationKey, properties.Text.DefaultString),
                properties.Seconds,
                properties.Update);
        }

        [System.Serializable]
        public class Properties : PropertiesBase
        {
            [Required, SerializeField]
            public string Id;

            [Required, SerializeField]
            public LocalizableString Title;

            [Required, SerializeField]
            public LocalizableString Text;

            [Required, SerializeField]
            public int Seconds;

            [Required, SerializeField]
            public bool Update;
        }
    }
}
