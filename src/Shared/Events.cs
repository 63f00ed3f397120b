using System;
using Raptor.Core;

namespace Raptor.Shared
{
    /// <summary>
    /// Provides data for the first parameter of events such as <b>SendMessage</b> 
    /// of a plugin.    
    /// </summary>
    /// <example>
    /// This sample shows an event handler that is used if a IDLPlugin instance sends a message.     
    /// The event handler displays the message in a message box if the plugin has set the property
    /// <b>PluginMessageEventArgs.Show</b> to <b>true</b>.    
    /// <code>
    /// static void PluginMessageHandler(object sender, PluginMessageEventArgs e)
    /// {
    ///     if (e.Show)
    /// {
    ///     MessageBox.Show(e.Message);
    /// }
    /// }
    /// </code>
    /// </example>
    public sealed class PluginMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Neither constructor sets Tag, so it stays null until a sender or handler assigns it.
        /// </summary>
        private string _message;
        private bool _show;
        private object _tag;

        /// <summary>
        /// Construct new instance of PluginMessageEventArgs.
        /// </summary>
        /// <param name="message">
        /// Message to display.
        /// </param>    
        public PluginMessageEventArgs(string message)
        {
            // This constructor leaves Show false, so a handler that checks Show, as in the sample,
            // will not display the message.
            _message = message;
        }

        /// <summary>
        /// Construct new instance of PluginMessageEventArgs.
        /// </summary>
        /// <param name="message">
        /// Message to display.
        /// </param>
        /// <param name="show">
        /// Value if to show message to user.
        /// </param>
        public PluginMessageEventArgs(string message, bool show)
        {
            _show = show;
            _message = message;
        }

        /// <summary>
        /// Get/Set message to display.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        /// <summary>
        /// Get/Set value if to show message to user.
        /// </summary>
        public bool Show
        {
            get
            {
                return _show;
            }
            set
            {
                _show = value;
            }
        }

        /// <summary>
        /// Get/Set additional user data.
        /// </summary>    
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
    }

    /// <summary>
    /// Provides data for the first parameter of events such as <b>CountDown</b> 
    /// of a plugin, which asks to wait before the download begins.    
    /// </summary>
    public sealed class PluginAskWaitEventArgs : EventArgs
    {
        /// <summary>
        /// Both constructors set only the time, and Tag stays null until assigned.
        /// </summary>
        private TimeSpan _time;
        private object _tag;

        /// <summary>
        /// Construct new instance of PluginAskWaitEventArgs.
        /// </summary>
        /// <param name="time">
        /// Time to wait.
        /// </param>    
        public PluginAskWaitEventArgs(TimeSpan time)
        {
            _time = time;
        }

        /// <summary>
        /// Construct new instance of PluginAskWaitEventArgs.
        /// </summary>
        /// <param name="seconds">
        /// Seconds to wait.
        /// </param>    
        public PluginAskWaitEventArgs(int seconds)
        {
            // Whole seconds are converted, so 90 gives 1 minute 30 seconds. A negative count
            // yields a negative TimeSpan rather than an error.
            _time = TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// Get/Set time to wait.
        /// </summary>
        public TimeSpan Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }

        /// <summary>
        /// Get/Set additional user data.
        /// </summary>    
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
    }

    /// <summary>
    /// Provides data for the first parameter of events such as <b>StatusBarMessage</b>.
    /// </summary>
    /// <example>
    /// This sample shows an event handler that is used if a status bar text is changed.
    /// The event handler changes the text and the color of the <b>StatusStrip</b>.
    /// <code>
    /// void StatusBarTextChanged(object sender, StatusBarMessageEventArgs e)
    /// {
    ///    switch (e.MessageType)
    ///     {
    ///        case StatusPanelState.Red:
    ///            toolStrip1.BackColor = Color.Red;
    ///            statusLabel.ForeColor = Color.White;
    ///            break;
    ///        case StatusPanelState.Orange:
    ///            toolStrip1.BackColor = Color.OrangeRed;
    ///            statusLabel.ForeColor = Color.Black;
    ///            break;
    ///        case StatusPanelState.Green:
    ///            toolStrip1.BackColor = Color.Green;
    ///            statusLabel.ForeColor = Color.White;
    ///            break;
    ///    }
    ///
    ///    statusLabel.Text = e.Text;
    /// }
    /// </code>
    /// </example>
    public sealed class StatusBarMessageEventArgs : EventArgs
    {
        /// <summary>
        /// After the parameterless constructor, Text is null and MessageType holds the enum's
        /// default value until set.
        /// </summary>
        private StatusPanelState messageType;
        private string text;

        /// <summary>
        /// Get/Set type of a <b>StatusStrip</b> message.
        /// </summary>
        public StatusPanelState MessageType
        {
            get
            {
                return messageType;
            }
            set
            {
                messageType = value;
            }
        }
        /// <summary>
        /// Get/Set text of a <b>StatusStrip</b> message.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Initialize new instance of StatusBarMessageEventArgs
        /// </summary>
        public StatusBarMessageEventArgs()
        {
        }

        /// <summary>
        /// Initialize new instance of StatusBarMessageEventArgs
        /// </summary>
        /// <param name="text">New <b>StatusStrip</b> text.</param>
        /// <param name="messageType">New <b>StatusStrip</b> color.</param>
        public StatusBarMessageEventArgs(string text, StatusPanelState messageType)
        {
            // Parameters come in text-then-type order, the reverse of the property order above.
            this.messageType = messageType;
            this.text = text;
        }
    }

    /// <summary>
    /// Provides data about the progress of a download.
    /// </summary>
    public sealed class DownProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Received and FileSize are long so counts above int.MaxValue fit. Time is an int, and no
        /// unit is fixed here.
        /// </summary>
        private long _received;
        private long _fileSize;
        private int _time;
        private string _link;

        public long Received
        {
            get { return _received; }
            set { _received = value; }
        }

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        public int Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        public DownProgressEventArgs(string link)
        {
            // Only the link is set, and Received, FileSize and Time stay 0. Any Received/FileSize
            // ratio must check FileSize for zero first. For example, 512 of 2048 gives 25%.
            _link = link;
        }

        public DownProgressEventArgs(string link, int time, long received, long fileSize)
        {
            _link = link;
            _time = time;
            _received = received;
            _fileSize = fileSize;
        }
    }

    public sealed class UpdateTableEventArgs : EventArgs
    {
        /// <summary>
        /// The array is kept by reference, not copied.
        /// </summary>
        private TableItem[] _items;

        public UpdateTableEventArgs(TableItem[] items)
        {
            _items = items;
        }

        /// <summary>
        /// Returns the same array passed to the constructor, so a change to its slots is seen by
        /// the sender and every other handler. A null array comes back as null.
        /// </summary>
        public TableItem[] GetItems()
        {
            return _items;
        }
    }

    /// <summary>
    /// Provides data for events that add a row to the table.
    /// </summary>
    public sealed class UpdateTableRowEventArgs : EventArgs
    {
        private TableItem _row;
        /// <summary>
        /// No range check is made, so any int, including a negative one, is stored as given.
        /// </summary>
        private int _rowNum;

        /// <summary>
        /// Get/Set row to add to the table.
        /// </summary>
        public TableItem Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
            }
        }

        /// <summary>
        /// Get/Set order number of the new row.
        /// </summary>
        public int RowNum
        {
            get
            {
                return _rowNum;
            }
            set
            {
                _rowNum = value;
            }
        }

        /// <summary>
        /// Initialize new instance of UpdateTableRowEventArgs.
        /// </summary>
        /// <param name="row">The row to add to the table.</param>
        /// <param name="rowNum">The order number of the new row.</param>
        public UpdateTableRowEventArgs(TableItem row, int rowNum)
        {
            _row = row;
            _rowNum = rowNum;
        }
    }
}
