using AiTrackerX.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;

namespace AiTrackerX.Network
{
	/// <summary>
	/// Wire layout: int32 identifier, int64 id, int32 name length, int32 message length (all in
	/// machine byte order), then the UTF-8 name and message. ClientEndPoint and Confirm are never
	/// written to the stream.
	/// </summary>
	public class Packet
	{
		private DataIdentifier dataIdentifier;
		private string name;
		private string message;
		private EndPoint clientEndPoint;
		private long id;
		private bool confirm;

		public DataIdentifier ChatDataIdentifier
		{ get { return dataIdentifier; } set { dataIdentifier = value; } }
		public string ChatName
		{ get { return name; } set { name = value; } }
		public string ChatMessage
		{ get { return message; } set { message = value; } }
		public EndPoint ClientEndPoint
		{ get { return clientEndPoint; } set { clientEndPoint = value; } }
		public bool Confirm
		{ get { return confirm; } set { confirm = value; } }
		public long Id
		{ get { return id; } set { id = value; } }

		public Packet(long id,bool confirm)
		{
			dataIdentifier = DataIdentifier.Null;
			message = null;
			name = null;
			this.id = id;
            this.confirm = confirm;
		}

        /// <summary>
        /// A short or inconsistent stream leaves both strings null, though identifier and id may
        /// already have been read. Example: name "Bob" and message "hi" give 25 bytes, with the
        /// message at offset 23.
        /// </summary>
        public Packet(byte[] dataStream)
		{
			dataIdentifier = DataIdentifier.Null;
			name = null;
			message = null;

			//The header (identifier, id and both lengths) takes 20 bytes
			if (dataStream == null || dataStream.Length < 20)
				return;

			//Read the data identifier from the beginning of the stream (4 bytes)
			dataIdentifier = (DataIdentifier)BitConverter.ToInt32(dataStream, 0);

			//Read the id from the stream (8 bytes)
			id = BitConverter.ToInt64(dataStream, 4);

			//Read the length of the name (4 bytes)
			int nameLen = BitConverter.ToInt32(dataStream, 12);
			
			//Read the length of the message (4 bytes)
			int msgLen = BitConverter.ToInt32(dataStream, 16);

			//Both strings must fit into the bytes following the header
			int available = dataStream.Length - 20;
			// Comparing against available - nameLen avoids the int overflow that nameLen + msgLen
			// could cause.
			if (nameLen < 0 || msgLen < 0 || nameLen > available || msgLen > available - nameLen)
				return;

			//Read the name from the data stream
			if (nameLen > 0)
				name = Encoding.UTF8.GetString(dataStream, 20, nameLen);
			else
				name = null;

			//Read the message from the data stream
			if (msgLen > 0)
				message = Encoding.UTF8.GetString(dataStream, 20 + nameLen, msgLen);
			else
				message = null;
		}

		/// <summary>
		/// Null and empty strings both go out as length 0 and come back as null.
		/// </summary>
		public byte[] GetDataStream()
		{
			List<byte> dataStream = new List<byte>();
			byte[] nameByteArray = null;
			byte[] messageByteArray = null;

			//Add the dataIdentifier
			dataStream.AddRange(BitConverter.GetBytes((int)dataIdentifier));
			
			//Add the id
			dataStream.AddRange(BitConverter.GetBytes(id));

			//Add the length of name
			if (name != null)
			{
				// Lengths count UTF-8 bytes, not characters.
				nameByteArray = Encoding.UTF8.GetBytes(name);
				dataStream.AddRange(BitConverter.GetBytes(nameByteArray.Length));
			}
			else
				dataStream.AddRange(BitConverter.GetBytes(0));

			if (message != null)
			{
				//Add the length of the message
				messageByteArray = Encoding.UTF8.GetBytes(message);
				dataStream.AddRange(BitConverter.GetBytes(messageByteArray.Length));
			}
			else
				dataStream.AddRange(BitConverter.GetBytes(0));

			//Add the name
			if (nameByteArray != null)
				dataStream.AddRange(nameByteArray);

			//Add the message
			if (messageByteArray != null)
				dataStream.AddRange(messageByteArray);

			return dataStream.ToArray();
		}

		public override string ToString()
		{
			string text="<"+dataIdentifier+">";
			text+="<"+id+">";
			text+="<"+name+">";
			text+="<"+message+">";
			return text;
		}

	}
}
