/*
 * Plain data holder pairing a text header with untyped content; both stay null until set.
 */
namespace Suite.Infrastructure.Messages {
    public class MsgResetView {
        #region Properties

        public string Header {
            get;
            set;
        }

        public object Content {
            get;
            set;
        }

        #endregion
    }
}
