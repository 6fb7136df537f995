/*
 * A messenger message type built on the toolkit's ValueChangedMessage of bool.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ObneRel
{
    /// <summary>
    /// データベースチェンジトリガークラスから通知を受け取ったことを表すメッセージクラス
    /// </summary>
    public class DatabaseChangedMessage : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Value is always true, since no constructor accepts any other value.
        /// </summary>
        public DatabaseChangedMessage() : base(true) { }
    }
}
