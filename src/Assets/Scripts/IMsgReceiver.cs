/// <summary>
/// Receiver of messages passed as object, key and field strings, with a receiveMsgs flag.
/// </summary>
public interface IMsgReceiver {
	bool receiveMsgs { get ; set ; }
	void OnReceiveMsg (string obj, string key, string[] fields);
}
