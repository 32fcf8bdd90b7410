/*
 * Answers the game client's HTTP API requests and returns each response body as bytes. ProcessURI
 * reads the whole request body, strips any query string and splits the path on '/'. It then
 * branches on the service segment, then on the version and call segments, and hands the body or
 * parsed form data to backend objects. Their results go through ObjectToJsonBytes; unknown or
 * unsupported paths get an empty or "[]" body and a coloured console line from LogMessage. The
 * postData and ApiCall fields are overwritten by each ProcessURI call and read by LogMessage, so
 * logging reflects the request most recently being processed on this instance. MultiFormSplit
 * pulls the uploaded image bytes out of a multipart body, and SplitPostData decodes form-encoded
 * bodies into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using TorteTor.VaultServer.Backend;
using TorteTor.VaultServer.BackendData;
using System.Web;
using Newtonsoft.Json;
using System.Linq;
using static TorteTor.VaultServer.Backend.Images;
using static TorteTor.VaultServer.BackendData.Activities;
using static TorteTor.VaultServer.BackendData.Generic;
using static TorteTor.VaultServer.BackendData.Wardrobe;

namespace TorteTor.VaultServer.ServerBehaviours
{
	class APIServerBehaviour : ServerBehaviour
	{
		/// <summary>
		/// Port, ServerName and SleepTime override the base ServerBehaviour members; the
		/// constructor sets all three, with SleepTime fixed at 1 for every instance.
		/// </summary>
		public override int Port { get; set; }
		public override string ServerName { get; set; }
		public override int SleepTime { get; set; }

		/// <summary>
		/// ASCII-decoded body of the request being handled, replaced on every ProcessURI call;
		/// LogMessage prints it under error lines, and an empty string means no body.
		/// </summary>
		private string postData = "";

		/// <summary>
		/// Service segment of the current path (urlSplit[2]), set before any LogMessage call so
		/// that each log line is prefixed with it.
		/// </summary>
		private string ApiCall = "";

		public APIServerBehaviour(int port, string serverName)
		{
			Port = port;
			ServerName = serverName;
			SleepTime = 1;
		}
		/// <summary>
		/// Holds header values for one multipart section while MultiFormSplit parses it; only
		/// ContentLength is filled in, and it stays 0 when the section has no usable Content-Length
		/// header.
		/// </summary>
		public class MultiFormData
		{
			public string Name { get; set; }
			public string FileName { get; set; }
			public int ContentLength { get; set; }
			public byte[] Content { get; set; }
		}

		/// <summary>
		/// Walks a multipart body section by section and returns the content of the first section
		/// whose header lines contain "image.dat", or null if none does. Header lines are split at
		/// CR with the following byte skipped, a line that starts with CR ends the headers, and
		/// then Content-Length bytes are consumed. Boundary lines and the CRLF after content are
		/// not matched specially; they are read as header lines of the next section and ignored.
		/// </summary>
		private static byte[] MultiFormSplit(byte[] data)
		{
			using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(data)))
			{

				// Each pass handles one section; the loop ends once every byte has been consumed.
				while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
                {
					bool readingHeader = true;
					bool shouldReadHeader = true;
					bool isImage = false;
					MultiFormData multiFormData = new MultiFormData();
					while (readingHeader)
                    {
						List<byte> headerLineBytes = new List<byte>();
						// Collects one header line byte by byte until a CR, whose following byte
						// (expected to be LF) is read and dropped.
						shouldReadHeader = true;
						while (shouldReadHeader)
                        {
							byte byt = binaryReader.ReadByte();
                            // When this byte was the last one in the stream, it is dropped rather
                            // than added, so the final byte of the body never ends up in a header
                            // line.
                            if (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
                            {
                                if (byt == 0x0d)
                                {
									binaryReader.ReadByte();
									shouldReadHeader = false;
                                }
                                else
                                {
									headerLineBytes.Add(byt);
                                }
                            }
							else
                            {
								shouldReadHeader = false;
							}
						}
						string HeaderLine = Encoding.ASCII.GetString(headerLineBytes.ToArray());
						Console.WriteLine(HeaderLine);
						if (HeaderLine.StartsWith("Content-Length: "))
                        {
							int contentLength;
							// "Content-Length: " is 16 characters, so for "Content-Length: 5120"
							// Remove(0, 16) leaves "5120". A value that is unparsable or negative
							// leaves ContentLength at 0, so no content is skipped and the content
							// bytes are then read as header lines.
							if (int.TryParse(HeaderLine.Remove(0, 16), out contentLength) && contentLength >= 0)
							{
								multiFormData.ContentLength = contentLength;
							}
                        }
						// Any header line containing this text marks the section as the image,
						// whether it sits in a Content-Disposition file name or elsewhere.
						if (HeaderLine.Contains("image.dat"))
						{
							isImage = true;
						}
						
						// Peeks one byte after a finished line: a CR here means an empty line
						// (CRLF CRLF), which ends the headers; anything else is rewound so it
						// starts the next header line.
						if (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
                        {
                            if (binaryReader.ReadByte() == 0x0d)
                            {
								readingHeader = false;
								if (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
								{
									binaryReader.ReadByte();
								}
                            }
                            else
                            {
								binaryReader.BaseStream.Position = binaryReader.BaseStream.Position - 1;
                            }
						}
                        else
                        {
							readingHeader = false;
                        }
                    }
					// The read is clamped to what is left in the stream, so a Content-Length
					// larger than the body cannot read past it; with 5000 declared and 1200
					// remaining, 1200 bytes are read. The int cast is within range because the
					// result never exceeds the int ContentLength.
					long remaining = binaryReader.BaseStream.Length - binaryReader.BaseStream.Position;
					int readLength = (int)Math.Min(multiFormData.ContentLength, remaining);
                    if (isImage == true)
                    {
						// Returns as soon as the first image section is read; any later sections
						// stay unread.
						return binaryReader.ReadBytes(readLength);
					}
					else if (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
                    {
						// Content of a non-image section is read only to move the stream past it.
						binaryReader.ReadBytes(readLength);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Turns a form body such as "a=1&amp;b=x%20y" into {a: "1", b: "x y"}, URL-decoding both
		/// keys and values. Only the first two pieces of each '='-split pair are used, so "k=v=w"
		/// gives k -&gt; "v". An item without '=' (including an empty body, which splits into one
		/// empty item) throws IndexOutOfRangeException, and a repeated key throws from
		/// Dictionary.Add.
		/// </summary>
		public Dictionary<string, string> SplitPostData(string postdata)
		{
			string[] values = postdata.Split('&');
			Dictionary<string, string> returnDict = new Dictionary<string, string>();
			foreach (string item in values)
			{
				string[] keyAndValue = item.Split('=');

				returnDict.Add(HttpUtility.UrlDecode(keyAndValue[0]), HttpUtility.UrlDecode(keyAndValue[1]));
			}
			return returnDict;
		}

		/// <summary>
		/// Dispatches one request by path and returns the response body. The path must have enough
		/// segments for each branch it reaches; indexes such as urlSplit[3] and urlSplit[4] are
		/// read without length checks in most branches and throw when the path is shorter.
		/// </summary>
		public override byte[] ProcessURI(string uri, HttpListenerRequest request)
		{
			string queryString = "";
			// "/api/rooms/v2/search?value=park" yields queryString "value=park" and uri
			// "/api/rooms/v2/search"; only the rooms search branch reads the query string.
			if (uri.Contains("?"))
			{
				queryString = uri.Substring(uri.IndexOf('?') + 1);
				uri = uri.Substring(0, uri.IndexOf("?"));
			}

			List<byte> postBytes = new List<byte>();

			// The body is drained byte by byte into postBytes. The raw bytes are kept for the
			// image upload, because ASCII decoding into postData replaces every byte above 0x7F
			// with '?'.
			Stream body = request.InputStream;
			int b = body.ReadByte();
			while (b != -1)
			{
				postBytes.Add((byte)b);
				b = body.ReadByte();
			}

			postData = Encoding.ASCII.GetString(postBytes.ToArray());
			// Prepare something to return
			byte[] data;

			// Only the "api" case loops back via continue; every other case breaks out of the
			// switch and returns data.
			while (true)
			{
				// The leading '/' gives an empty first element, so "/api/avatar/v2/set" becomes
				// ["", "api", "avatar", "v2", "set"]: [2] is the service, [3] the version, [4] the
				// call and [5] a sub-call or parameter.
				string[] urlSplit = uri.Split('/');

				ApiCall = urlSplit[2];

				switch (ApiCall)
				{
					case "avatar":
						/*
						 * Uri Format = /api/avatar/***
						 * 
						 */
						//Check API Version
						if (urlSplit[3] == "v2")
						{
							// "/api/avatar/v2" has four segments and returns the current outfit;
							// "/api/avatar/v2/" has five with an empty [4], which falls to the
							// unsupported-call default.
							if (urlSplit.Count() >= 5)
							{
								switch (urlSplit[4])
								{
									case "set":
										LogMessage(urlSplit[3], LogMessageType.Default, "Avatar requested set outfit");

										Avatars.SetOutfit(postData);

										data = Encoding.UTF8.GetBytes("");
										break;

									case "gifts":
										// Gift calls need a sixth segment naming the action, such
										// as "/api/avatar/v2/gifts/consume"; without it the stored
										// gifts object is returned as is.
										if (urlSplit.Count() >= 6)
										{
											switch (urlSplit[5])
											{
												case "consume":
													LogMessage(urlSplit[3], LogMessageType.Default, "Avatar Gifts requested Gift Consume");
													Gifts.ConsumeGift(SplitPostData(postData));
													data = Encoding.UTF8.GetBytes("[]");
													break;

												case "generate":
													Dictionary<string, string> giftData = SplitPostData(this.postData);
													// GiftContext and IsGameGift are read with the
													// indexer, so a body missing either throws
													// KeyNotFoundException, while Message is optional
													// and checked first.
													LogMessage(urlSplit[3], LogMessageType.Default, $"Avatar Gifts requested generate with context {giftData["GiftContext"]}. IsGameGift = {giftData["IsGameGift"]}");
													if (giftData.ContainsKey("Message"))
													{
														LogMessage(urlSplit[3], LogMessageType.Default, $"Avatar Gifts message: {giftData["Message"]}.");
													}
													data = ObjectToJsonBytes(Gifts.GenerateFromGift(giftData));
													break;

												default:
													LogMessage(urlSplit[3], LogMessageType.Error, "An unsupported api call for Avatar Gifts was recieved: " + urlSplit[5] + "\n\tURI = " + uri);
													data = Encoding.UTF8.GetBytes("[]");
													break;
											}
										}
										else
										{
											LogMessage(urlSplit[3], LogMessageType.Warning, "Avatar Gifts requested but is unimplemented, defaulting to empty");
											data = ObjectToJsonBytes(Gifts.PlayerGiftsInstance);
										}
										break;

									default:
										LogMessage(urlSplit[3], LogMessageType.Error, "An unsupported api call was recieved: " + urlSplit[4]);
										data = Encoding.UTF8.GetBytes("[]");
										break;
								}
							}
							else
							{
								LogMessage(urlSplit[3], LogMessageType.Default, "Avatar outfit requested.");
								data = ObjectToJsonBytes(Avatars.PlayerOutfitInstance);
							}
						}
						else if (urlSplit[3] == "v3")
						{
							// Unlike v2, v3 has no segment-count check, so "/api/avatar/v3" throws
							// here.
							switch (urlSplit[4])
							{
								case "items":
									LogMessage(urlSplit[3], LogMessageType.Default, "Avatar requested unlocked items");
									data = ObjectToJsonBytes(Items.UnlockedItemsInstance);
									break;

								case "saved":
									// A POST passes the body to SetSavedOutfit; any other method
									// only logs, and both then serialize Avatars.SavedOutfits as
									// the response.
									if (request.HttpMethod == "POST")
									{
										LogMessage(urlSplit[3], LogMessageType.Default, "Avatar requested set saved outfits");
										Avatars.SetSavedOutfit(postData);
									}
									else
									{
										LogMessage(urlSplit[3], LogMessageType.Default, "Avatar requested saved outfits");

									}
									data = ObjectToJsonBytes(Avatars.SavedOutfits);
									break;


								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "An unsupported api call was recieved: " + urlSplit[4]);
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Avatar requested with unsupported version.");
							LogMessage(urlSplit[3], LogMessageType.Error, "URI = " + uri + ".");
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}
						break;

					case "config":
						/*
						 * Uri Format = /api/config/***
						 * 
						 */
						if (urlSplit[3] == "v2")
						{
							LogMessage(urlSplit[3], LogMessageType.Default, "Config has been requested");
							data = ObjectToJsonBytes(Config.configInstance);
						}
						else if (urlSplit[3] == "v1" && urlSplit[4] == "amplitude")
						{
							LogMessage(urlSplit[3], LogMessageType.Default, "Config amplitude has been requested");
							data = ObjectToJsonBytes(Config.amplitudeInstance);
						}
						else
						{

							LogMessage(urlSplit[3], LogMessageType.Error, "Config has been requested with an unsupported version");
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}


						break;

					case "challenge":
						/*
						 * Uri Format = /api/challenge/***
						 * 
						 */
						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "getCurrent":
									LogMessage(urlSplit[3], LogMessageType.Default, "Challenge has requested latest weekly challenge.");
									data = ObjectToJsonBytes(new WeeklyActionComplete());
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Challenge has been requested with an unknown call");
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("");
									break;
							}

						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Challenge has been requested with an unsupported version");
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}
						break;

					case "checklist":
						/*
						 * Uri Format = /api/checklist/***
						 * 
						 */
						//Check API Version
						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "current":
									LogMessage(urlSplit[3], LogMessageType.Warning, "Current checklist requested but is only partially implemented");
									data = ObjectToJsonBytes(Checklist.currentChecklistInstance);
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Checklist requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Checklist requested with unsupported version.\n\tURI = " + uri);
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}


						break;

					case "equipment":

						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "getUnlocked":
									LogMessage(urlSplit[3], LogMessageType.Warning, "Equipment requested but is unimplemented, defaulting to empty");
									data = Encoding.UTF8.GetBytes("[]");
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Equipment requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Equipment requested with an unsupported version.\n\tURI = " + uri);
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}
						break;

					case "consumables":
						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "getUnlocked":
									LogMessage(urlSplit[3], LogMessageType.Warning, $"Consumables requested {urlSplit[4]}");
									data = ObjectToJsonBytes(Consumables.PlayerConsumablesInstance);
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Consumables requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Consumables requested with an unsupported version");
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}
						break;

					case "gameconfigs":
						/*
						 * Uri Format = /api/gameconfigs/***
						 * 
						 */

						LogMessage(urlSplit[3], LogMessageType.Warning, "Game Config has been requested but is only partially implemented. Reading from file instead.");
						// The game config is returned whatever version or call follows, though the
						// log line above still needs a fourth segment.
						data = ObjectToJsonBytes(GameConfig.GameConfigInstance);
						break;
					case "images":
						if (urlSplit[3] == "v3")
						{
							switch (urlSplit[4])
							{
								case "uploadsaved":
									LogMessage(urlSplit[3], LogMessageType.Warning, "Attempting to upload image.");

									// The name is local time as month.day.year
									// hour.minute.second.millisecond with a 24-hour clock; the
									// dots keep it valid as a Windows file name. An upload in the
									// same millisecond produces the same name, and WriteAllBytes
									// replaces that file.
									ImageUploadResponse imageUploaded = new ImageUploadResponse(DateTime.Now.ToString("MM.dd.yyyy HH.mm.ss.fff") + ".jpg");
									// PicturesPath is joined by plain concatenation, so it has to
									// end with a directory separator. The raw postBytes are passed
									// rather than postData so that binary image bytes survive.
									File.WriteAllBytes(VaultConfig.PicturesPath + imageUploaded.ImageName, MultiFormSplit(postBytes.ToArray()));

									data = ObjectToJsonBytes(imageUploaded);
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Images requested an unsupported call: " + urlSplit[4]);
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Images requested with unsupported version.\n\tURI = " + uri);

							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}
						break;
					case "gamesessions":
						if (urlSplit[3] == "v3")
						{
							switch (urlSplit[4])
							{
								case "joinroom":
									LogMessage(urlSplit[3], LogMessageType.Warning, "Attempting to join room, only partially implemented.");
									data = ObjectToJsonBytes(GameSession.JoinRoom(postData));
									break;
								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Game Sessions requested an unsupported call: " + urlSplit[4]);
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Game Sessions requested with unsupported version.\n\tURI = " + uri);

							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}
						break;

					case "players":

						if (urlSplit[3] == "v2")
						{
							switch (urlSplit[4])
							{
								case "displayname":
									LogMessage(urlSplit[3], LogMessageType.Warning, $"Players requested displayname change.");
									data = ObjectToJsonBytes(Players.changeDisplayname(postData));
									break;
								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Players requested an unsupported call: " + urlSplit[4]);

									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "list":
									LogMessage(urlSplit[3], LogMessageType.Warning, $"Players requested player list.");
									data = Encoding.UTF8.GetBytes("[]");
									break;
								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Players requested an unsupported call: " + urlSplit[4]);

									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Players requested with an unsupported version");

							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}
						break;

					case "presence":
						if (urlSplit[3] == "v3")
						{
							switch (urlSplit[4])
							{
								case "heartbeat":
									LogMessage(urlSplit[3], LogMessageType.Default, "Game client request heartbeat, sending response.");
									data = ObjectToJsonBytes(Heartbeat.HeartbeatResponse);
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Presence requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Presence requested with unsupported version.\n\tURI = " + uri);
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}
						break;
					case "relationships":
						/*
						 * Uri Format = /api/relationships/***
						 * 
						 */
						LogMessage(urlSplit[3], LogMessageType.Warning, "Relationships were requested but is not implemented. Defaulting to empty.");
						data = Encoding.UTF8.GetBytes("[]");
						break;

					case "rooms":
						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "featuredRoomGroup":
									LogMessage(urlSplit[3], LogMessageType.Default, "Featured rooms requested.");
									// Backend.Rooms and BackendData.Rooms are both reachable
									// through the usings, so each call names its namespace to pick
									// the right class.
									data = ObjectToJsonBytes(Backend.Rooms.getFeaturedRooms);
									break;

								case "hot":
									LogMessage(urlSplit[3], LogMessageType.Default, "Game client requested hot rooms with no tags. RRO only.");
									data = ObjectToJsonBytes(Backend.Rooms.HotRooms);
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Rooms requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else if (urlSplit[3] == "v2")
						{
							string value;
							switch (urlSplit[4])
							{
								case "search":
									// Get returns null when the query string has no "value" key,
									// and that null is passed on to SearchRooms.
									value = HttpUtility.ParseQueryString(queryString).Get("value");
									LogMessage(urlSplit[3], LogMessageType.Error, "Rooms requested search for value: " + value);

									data = ObjectToJsonBytes(Backend.Rooms.SearchRooms(value));
									break;
								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Rooms requested an unsupported call: " + urlSplit[4]);
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else if (urlSplit[3] == "v4")
						{
							int roomid;
							switch (urlSplit[4])
							{
								case "details":
									// "/api/rooms/v4/details/42" gives roomid 42; a non-numeric
									// segment throws FormatException and a missing one throws
									// IndexOutOfRangeException.
									roomid = int.Parse(urlSplit[5]);
									LogMessage(urlSplit[3], LogMessageType.Default, $"Game client requested details for Room ID {roomid}.");
									data = ObjectToJsonBytes(BackendData.Rooms.getRoomDetails(roomid));
									break;
								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Rooms requested an unsupported call: " + urlSplit[4]);
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Rooms requested with unsupported version.\n\tURI = " + uri);
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}
						break;

					case "messages":
						/*
						 * Uri Format = /api/messages/***
						 * 
						 */
						LogMessage(urlSplit[3], LogMessageType.Warning, "Messages were requested but is not implemented. Defaulting to empty.");
						data = Encoding.UTF8.GetBytes("[]");
						break;

					case "objectives":
						/*
						 * Uri Format = /api/objectives/***
						 * 
						 */
						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "myprogress":
									LogMessage(urlSplit[3], LogMessageType.Warning, "Objective progress requested but is only partially implemented");
									Console.WriteLine(JsonConvert.SerializeObject(Objective.ObjectiveProgressInstance));
									data = ObjectToJsonBytes(Objective.ObjectiveProgressInstance);
									break;

								case "updateobjective":
									LogMessage(urlSplit[3], LogMessageType.Default, "Objective progress requested update.");
									data = ObjectToJsonBytes(Objective.UpdateObjective(postData));
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Objective requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}

						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Objectives requested with unsupported version.\n\tURI = " + uri);
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}

						break;

					case "platformlogin":
						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "getcachedlogins":
									LogMessage(urlSplit[3], LogMessageType.Default, "Cached profiles were requested.");
									data = ObjectToJsonBytes(PlatformLogin.profileInstances);
									break;

								case "logincached":
									LogMessage(urlSplit[3], LogMessageType.Default, "Attempting to login to profile.");
									data = ObjectToJsonBytes(PlatformLogin.LoginAccount(postData));
									break;
								case "createaccount":
									LogMessage(urlSplit[3], LogMessageType.Warning, "Attempting to create an account. This hasn't been properly implemented yet.");
									data = ObjectToJsonBytes(PlatformLogin.CreateAccount(postData));
									break;
								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Unknown api call has been requested: " + urlSplit[4] + "\n\tURI: " + uri);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("");
									break;
							}
						}
						else
						{
							Console.WriteLine($"[API] Unknown platform login call using {urlSplit[3]} and {urlSplit[4]} has been requested.");
							Console.WriteLine("\tURI: " + uri);
							if (postData != "")
							{
								Console.WriteLine("\tPost Data = " + postData);
							}
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}
						break;

					case "playerevents":
						/*
						 * Uri Format = /api/playerevents/***
						 * 
						 */
						if (urlSplit[3] == "v1")
						{

							switch (urlSplit[4])
							{
								case "all":
									LogMessage(urlSplit[3], LogMessageType.Warning, "Player Events requested all events but is only barely implemented");
									data = ObjectToJsonBytes(PlayerEvents.playerEventsAll);
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Player Events requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Player Events requested with unsupported version.\n\tURI = " + uri);
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}
						break;

					case "settings":
						/*
						 * Uri Format = /api/settings/***
						 * 
						 */
						if (urlSplit[3] == "v2")
						{
							switch (urlSplit[4])
							{
								case "set":
									LogMessage(urlSplit[3], LogMessageType.Default, "Player Settings requested Set.");
									PlayerSettings.SetValue(postData);
									data = Encoding.UTF8.GetBytes("[]");
									break;
								// An empty call segment comes from a trailing slash:
								// "/api/settings/v2/" returns the settings, while
								// "/api/settings/v2" has no [4] and throws.
								case "":
									Console.WriteLine("[API][Settings][V2] Player Settings requested.");
									data = ObjectToJsonBytes(PlayerSettings.PlayerSettingsInstance);
									break;

								default:
									// The red colour set here is not reset after these lines, so
									// it carries over to later console output until LogMessage or
									// another write changes it.
									Console.ForegroundColor = ConsoleColor.Red;
									Console.WriteLine($"[API][Settings][{urlSplit[3]}] Unknown settings call {urlSplit[4]}.");
									Console.WriteLine($"\tData: {postData}");
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							Console.WriteLine($"[API][Settings][{urlSplit[3]}] Player Settings requested with unsupported version.");
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("[]");
						}
						break;

					case "storefronts":
						/*
						 * Uri Format = /api/storefronts/***
						 * 
						 */
						if (urlSplit[3] == "v3")
						{
							switch (urlSplit[4])
							{
								case "balance":
									// Any integer is accepted by the enum cast, even one with no
									// named member; "/api/storefronts/v3/balance/2" asks for
									// (CurrencyTypes)2.
									Backend.Storefront.CurrencyTypes ctype = (Backend.Storefront.CurrencyTypes)int.Parse(urlSplit[5]);
									LogMessage(urlSplit[3], LogMessageType.Warning, $"Storefront requested balance of currency type {(int)ctype}");
									data = ObjectToJsonBytes(new Backend.Storefront.CurrencyResponse(ctype));
									break;
								case "giftdropstore":
									// Parsed the same way as the balance case: the sixth segment
									// becomes a StoreFrontTypes value with no range check.
									var storeType = (Backend.Storefront.StoreFrontTypes)int.Parse(urlSplit[5]);
									LogMessage(urlSplit[3], LogMessageType.Warning, $"Storefront requested gift drops for {storeType}");
									data = ObjectToJsonBytes(Backend.Storefront.GiftDropStoreResponse(storeType));
									break;
								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Storefront requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "buyItem":
									//Handling Buy Item with a Currency/Storefront only
									LogMessage(urlSplit[3], LogMessageType.Warning, "Storefront requested to buy item. Item will not be saved.");
									data = ObjectToJsonBytes(Backend.Storefront.buyItem(postData));
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Storefront requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Storefront requested with an unsupported version");
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}

						break;

					case "versioncheck":
						/*
						 * Uri Format = /api/versioncheck/
						 * 
						 */
						//Doesn't check validity, just accepts all versions for now.
						Console.WriteLine($"[API] Version check has been requested.");
						Console.WriteLine("\tVersion = " + "unknown");
						data = Encoding.UTF8.GetBytes("{\"ValidVersion\":true}"); //Currently we return true always
						break;

					case "activities":
						// Activities shift the layout by one: [3] is the activity, [4] the version
						// and [5] the call, so LogMessage gets the activity name as its version
						// and prints e.g. "[API][activities][charades]".
						switch (urlSplit[3])
						{
							case "charades":
								if (urlSplit[4] == "v1")
								{
									switch (urlSplit[5])
									{
										case "words":
											LogMessage(urlSplit[3], LogMessageType.Warning, "Charades requested words");
											data = ObjectToJsonBytes(Charades.CharadesWordsInstance);
											break;

										default:
											LogMessage(urlSplit[3], LogMessageType.Error, "Charades requested an unsupported call: " + urlSplit[5]);
											//Send an Empty Response
											data = Encoding.UTF8.GetBytes("[]");
											break;
									}
								}
								else
								{
									LogMessage(urlSplit[3], LogMessageType.Error, "Charades requested an unsupported version: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
								}
								break;

							default:
								LogMessage(urlSplit[3], LogMessageType.Error, "Activities requested an unsupported call: " + urlSplit[3]);
								//Send an Empty Response
								data = Encoding.UTF8.GetBytes("[]");
								break;
						}
						break;

					case "sanitize":
						if (urlSplit[3] == "v1")
						{
							switch (urlSplit[4])
							{
								case "isPure":
									LogMessage(urlSplit[3], LogMessageType.Warning, "IS Pure");
									data = ObjectToJsonBytes(RoomChat.ResponseIsPure(postData));
									break;

								default:
									LogMessage(urlSplit[3], LogMessageType.Error, "Sanitize requested an unsupported call: " + urlSplit[4]);
									//Send an Empty Response
									data = Encoding.UTF8.GetBytes("[]");
									break;
							}
						}
						else
						{
							LogMessage(urlSplit[3], LogMessageType.Error, "Sanitize requested with an unsupported version\n\tURI = " + uri);
							//Send an Empty Response
							data = Encoding.UTF8.GetBytes("");
						}
						break;

					// Handles a doubled prefix such as "/api/api/avatar/v2": removing the leading
					// '/' gives "api/api/avatar/v2", which splits to ["api", "api", "avatar",
					// "v2"], so on the next pass [2] is "avatar" and [3] is "v2" again.
					case "api":
						uri = uri.Remove(0, 1);
						continue;

					default:
						/*
						 * Uri Format = ******
						 */
						Console.ForegroundColor = ConsoleColor.Red;
						// ApiCall was set from urlSplit[2] on this pass, so the unknown service
						// name printed is the one that failed to match.
						Console.WriteLine("[API]\tAPI Call \"" + ApiCall + "\" is Unknown!");
						Console.WriteLine("\tURI: " + uri);
						if (postData != "")
						{
							Console.WriteLine("\tPost Data = " + postData);
						}
						//Send an Empty Response
						data = Encoding.UTF8.GetBytes("");
						break;
				}
				// data is assigned in every branch that reaches here, which lets the compiler
				// accept this read of an uninitialised local.
				return data;
			}
		}

		/// <summary>
		/// Severity of a log line; it chooses the console colour and whether the request body is
		/// printed with it.
		/// </summary>
		enum LogMessageType
        {
			Default,
			Warning,
			Error
        }
		/// <summary>
		/// Sets the console colour for the severity and prints "[API][service][version] message."
		/// using the ApiCall field. The full stop is always added, so a message that already ends
		/// in one prints two. The body is echoed only for errors and only when it is not empty. The
		/// colour is left set afterwards.
		/// </summary>
		void LogMessage(string Version, LogMessageType messageType, string Message)
        {
			switch (messageType)
			{
				case LogMessageType.Default:
					Console.ForegroundColor = ConsoleColor.White;
					break;
				case LogMessageType.Warning:
					Console.ForegroundColor = ConsoleColor.Yellow;
					break;
				case LogMessageType.Error:
					Console.ForegroundColor = ConsoleColor.Red;
					break;
				// No other enum value exists, so this branch only runs for an out-of-range cast
				// value, and the previous colour is kept.
				default:
					break;
			}
			
			Console.WriteLine($"[API][{ApiCall}][{Version}] {Message}.");
			if (postData != "" && (messageType == LogMessageType.Error))
			{
				Console.WriteLine("\t Data: " + postData);
			}
		}
		/// <summary>
		/// Serializes with Json.NET's default settings and encodes the text as UTF-8 without a byte
		/// order mark; a null input becomes the four bytes of "null".
		/// </summary>
		public byte[] ObjectToJsonBytes(object input)
		{
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(input));
		}
	}
}
