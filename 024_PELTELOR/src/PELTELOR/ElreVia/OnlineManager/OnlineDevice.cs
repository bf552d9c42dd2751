/*
 * Sends tagged online service requests to a connected device and parses the tagged replies, in
 * order to delete an application, check that the expected device identity matches the target, and
 * log in. Login starts at DeviceLogin, or at DeviceReLogin, which sets _reLogin around the same
 * call. DeviceLogin picks the session ID to send from _dwSessionId, _tempSessionIdDuringLogin or
 * MAGIC_SESSION_ID and calls DeviceLoginWithCreateSession. That method may first send a
 * session-creation request, then passes control to DeviceLoginXor or DeviceLoginAsymmetric
 * according to _cryptTypeToUse. These methods share instance fields: the session IDs, crypt type,
 * challenge, target flags, last valid credentials and the _duringLoginWithSession, _reLogin and
 * _newAuthentication flags.
 */
using System;
using System.Globalization;
using System.Text;
using System.Net.NetworkInformation;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.OnlineManager 
{
    public partial class OnlineDevice : IOnlineDevice24
    {		
		/// <summary>
		/// Deletes an application from the device memory.
		/// </summary>
		/// <param name="stApplication">Name of the application.</param>
		public void DeleteApplication(string stApplication)
		{
			// The disposed check comes before any request is built, so a disposed device throws
			// ObjectDisposedException without sending anything.
			if (_bDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}

			ITaggedServiceWriter serviceWriter = CreateService(2, 4);

			// The request holds complex tag 129 with data tag 16, which carries the application
			// name in ASCII and is padded with zero bytes to the tag's alignment.
			IDataNodeWriter nameWriter = ((IComplexNodeWriter)serviceWriter).AddComplexTag(129).AddDataTag(16, ContentAlignment.Align40);
			nameWriter.Write(stApplication, Encoding.ASCII);
			nameWriter.AlignWithFillByte(0);

			IServiceReader serviceReader = ExecuteService(serviceWriter);
			// The result is taken from tag 1 or 65407 nested under root tag 129, or from a
			// root-level tag 65407; the nested path returns after its first matching subtag.
			foreach (IServiceTagReader rootTag in serviceReader)
			{
				if (rootTag.TagId == 129)
				{
					foreach (IServiceTagReader subTag in rootTag)
					{
						// accept L7Result or just ERROR as answer
						if (subTag.TagId == 1
							|| subTag.TagId == 65407)
						{
							DeleteApplication_ReadReply(stApplication, subTag);
							return;
						}
					}
				}
				else if (rootTag.TagId == 65407)
				{
					DeleteApplication_ReadReply(stApplication, rootTag);
				}
			}
		}

		/// <summary>
		/// Reads a 16-bit result code. NotSupported becomes an OnlineManagerException that names
		/// the application, Ok and Parameter return quietly, and any other code goes to
		/// OnlineUtility.ThrowResultException.
		/// </summary>
		private static void DeleteApplication_ReadReply(string stApplication, IServiceTagReader tag)
		{
			ERROR result = (ERROR)tag.ReadUShort();
			if (result == ERROR.NotSupported)
			{
				throw new OnlineManagerException(string.Format(Strings.DeleteDenied, stApplication));
			}

			if (result != ERROR.Parameter && result != ERROR.Ok)
			{
				OnlineUtility.ThrowResultException(result);
			}
		}

		/// <summary>
		/// Checks the target ident.
		/// </summary>
		public void CheckTargetIdent()
		{
			// The expected identity comes from the device object found through _guidDeviceObject
			// when that GUID is set, and otherwise from _explicitDeviceId. If neither yields an
			// identity, deviceId stays null and the method returns without contacting the device.
			IDeviceIdentification deviceId = null;
			IDeviceObject deviceObject = null;
			uint ModuleVersionNumber = 0;
			uint ModuleTypeNumber = 0;
			if (_guidDeviceObject != Guid.Empty)
			{
				deviceObject = GetDeviceObjectFromGuid(_guidDeviceObject);
				if (deviceObject != null)
				{
					deviceId = deviceObject.DeviceIdentification;
					try
					{
						// If the version string cannot be converted, the number stays 0 and zero
						// is sent in the request.
						ModuleVersionNumber = ConvertHelper.ConvertVersionToNumber(deviceId.Version);
					}
					catch
					{
						//invalid version string, skip check
						ModuleVersionNumber = 0;
					}
					try
					{
						// The Id is read as two hexadecimal words separated by a space: "1234
						// ABCD" gives Vendor 0x1234 and Product 0xABCD, so ModuleTypeNumber is
						// 0x1234ABCD. A missing second word or a non-hex word throws, which is
						// caught and leaves 0.
						string[] parts = deviceId.Id.Split(new char[] { ' ' });

						ushort Vendor = ushort.Parse(parts[0], System.Globalization.NumberStyles.HexNumber);
						ushort Product = ushort.Parse(parts[1], System.Globalization.NumberStyles.HexNumber);

						ModuleTypeNumber = (uint)Vendor << 16 | (uint)Product;
					}
					catch
					{
						//invalid id string, skip check
						ModuleTypeNumber = 0;
					}
				}
			}
			else if (_explicitDeviceId != null)
			{
				// On this path ModuleTypeNumber and ModuleVersionNumber stay 0, so only the type
				// carries real data in the request.
				deviceId = _explicitDeviceId;
			}

			if (deviceId != null)
			{
				// The request is a single data tag 1 holding three uints: the expected type, the
				// packed identification and the version number.
				ITaggedServiceWriter serviceWriter = CreateService(1, 1);

				IDataNodeWriter dw = ((IComplexNodeWriter)serviceWriter).AddDataTag(1, ContentAlignment.Align40);
				dw.Write((uint)deviceId.Type);
				dw.Write(ModuleTypeNumber);
				dw.Write(ModuleVersionNumber);


				string jobName = "";
				string projectName = "";
				uint dwDeviceType = 0;
				uint dwIdentification = 0;
				uint dwVersion = 0;

				// eRes starts as NoObject, so a reply without tag 5 or 65407 falls through to the
				// local comparison further down.
				ERROR eRes = ERROR.NoObject;

				IServiceReader serviceReader = ExecuteService(serviceWriter);
				// Tag 1 gives the device's actual type, identification and version. Tags 2 and 3
				// give the job and project names after a length word. Tag 4 is read and discarded.
				// Tag 65407 is recorded as NotSupported, and any other tag is ignored.
				foreach (IServiceTagReader subTag in serviceReader)
				{
					switch (subTag.TagId)
					{
						case 5:
							eRes = (ERROR)subTag.ReadUShort();
							break;

						case 1:
							dwDeviceType = subTag.ReadUInt();
							dwIdentification = subTag.ReadUInt();
							dwVersion = subTag.ReadUInt();
							break;

						case 2:
							subTag.ReadUInt(); // length
							jobName = subTag.ReadString(System.Text.Encoding.Unicode);
							break;

						case 3:
							subTag.ReadUInt(); // length
							projectName = subTag.ReadString(System.Text.Encoding.Unicode);
							break;

						case 4:
							subTag.ReadUInt(); // length
							subTag.ReadString(System.Text.Encoding.Unicode);
							break;

						case 65407:
						{
							eRes = ERROR.NotSupported;
						}
						break;
					}
				}

				if (eRes == ERROR.NotSupported)
				{
					//RTS doesn't support "Check ID"
					throw new OnlineManagerException(Strings.ErrCheckIdNotSupported); 
				}

				// Any code other than NoObject or Ok means the device reported a mismatch. The
				// reason stays None unless the code is one of the three mismatch codes.
				if (eRes != ERROR.NoObject && eRes != ERROR.Ok)
				{
					string str = Strings.TargetMismatch;
					TargetMismatchException.MismatchReason reason = TargetMismatchException.MismatchReason.None;
					if (eRes == ERROR.TypeMismatch)
					{
						reason = TargetMismatchException.MismatchReason.DeviceType;
					}
					else if (eRes == ERROR.IdMismatch)
					{
						reason = TargetMismatchException.MismatchReason.DeviceIdentification;
					}
					else if (eRes == ERROR.VersionMismatch)
					{
						reason = TargetMismatchException.MismatchReason.DeviceVersion;
					}
					if (eRes == ERROR.IdMismatch
                        || eRes == ERROR.TypeMismatch)
					{
						// The detailed message, which names the local device and the device's job,
						// is used only for type or identification mismatches and only when both
						// names are non-empty.
						if (deviceObject != null && deviceObject.DeviceInfo != null && deviceObject.DeviceInfo.Name != null && deviceObject.DeviceInfo.Name != string.Empty
						   && jobName != null && jobName != string.Empty)
						{
							str = String.Format(Strings.TargetMismatchWithDetails, deviceObject.DeviceInfo.Name, jobName);
						}
					}
					string actualId = string.Format("{0:X4} {1:X4}", (dwIdentification >> 16) & 0xFFFF, dwIdentification & 0xFFFF);
					string actualVersion = string.Format("{0}.{1}.{2}.{3}", (dwVersion >> 24) & 0xFF, (dwVersion >> 16) & 0xFF, (dwVersion >> 8) & 0xFF, dwVersion & 0xFF);

					// The actual identity is built through the device repository so that the
					// exception can carry the expected and the actual identity side by side.
					IDeviceIdentification actualDeviceId = APEnvironment.DeviceRepository.CreateDeviceIdentification((int)dwDeviceType, actualId, actualVersion);
					throw new TargetMismatchException2(str,
						deviceId,
                        actualDeviceId,
                        jobName, 
                        projectName, 
                        reason);
				}
				else if (eRes == ERROR.NoObject)
				{
					// With NoObject the device has not judged the match itself, so the check is
					// done here. A reported value of zero cannot trigger a mismatch, and versions
					// compare only their top byte: 0x03050000 matches 0x03010000, but 0x04000000
					// does not.
					uint dwMask = 0xFF000000;
					if (dwDeviceType != 0 && dwDeviceType != deviceId.Type
						|| dwIdentification != 0 && dwIdentification != ModuleTypeNumber
						|| dwVersion != 0 && (dwVersion & dwMask) != (ModuleVersionNumber & dwMask))
					{
						// Once a mismatch is found, every field that differs adds its own flag, so
						// the reason can combine several flags.
						TargetMismatchException.MismatchReason reason = TargetMismatchException.MismatchReason.None;
						if (dwDeviceType != deviceId.Type)
						{
							reason |= TargetMismatchException.MismatchReason.DeviceType;
						}
						if (dwIdentification != ModuleTypeNumber)
						{
							reason |= TargetMismatchException.MismatchReason.DeviceIdentification;
						}
						if ((dwVersion & dwMask) != (ModuleVersionNumber & dwMask))
						{
							reason |= TargetMismatchException.MismatchReason.DeviceVersion;
						}
						string actualId = string.Format("{0:X4} {1:X4}", (dwIdentification >> 16) & 0xFFFF, dwIdentification & 0xFFFF);
						string actualVersion = string.Format("{0}.{1}.{2}.{3}", (dwVersion >> 24) & 0xFF, (dwVersion >> 16) & 0xFF, (dwVersion >> 8) & 0xFF, dwVersion & 0xFF);

						IDeviceIdentification actualDeviceId = APEnvironment.DeviceRepository.CreateDeviceIdentification((int)dwDeviceType, actualId, actualVersion);
						throw new TargetMismatchException2(Strings.TargetMismatch,
							deviceId,
							actualDeviceId,
							jobName,
							projectName, 
							reason);
					}
				}
			}
		}

		/// <summary>
		/// _reLogin keeps _duringLoginWithSession set after the session login and stops the
		/// asymmetric login from setting _newAuthentication. The flag is cleared once DeviceLogin
		/// returns.
		/// </summary>
		private ERROR DeviceReLogin()
		{
			_reLogin = true;
			ERROR eResult = DeviceLogin();
			_reLogin = false;
			return eResult;
		}

		private ERROR DeviceLogin()
		{
			// _flags is cleared so the target properties reflect only what this login's reply
			// sends back.
			_flags = 0;
			bool needLoginAfterSessionCreated = false;
			// With no usable session ID, runtimes below RTS_VERSION_35160 get an interactive login
			// before the session login. Newer runtimes get it afterwards, and only if the session
			// login returns Ok.
			if (_dwSessionId <= MAGIC_SESSION_ID)
			{
				if (RuntimeSystemVersion < Constants.RTS_VERSION_35160)
				{
					//doesn't know session or unkown after disconnect - need to login:
					InteractiveLogin();
				}
				else
				{
					// Let the Session starter do a full login
					needLoginAfterSessionCreated = true;
				}
			}

			// A stored session ID that is neither MAGIC_SESSION_ID nor zero is reused. Otherwise
			// MAGIC_SESSION_ID is sent, replaced by _tempSessionIdDuringLogin when that field
			// holds an ID.
			uint dwCurrentSessionId = MAGIC_SESSION_ID;

			//For old runtime systems, there might be sesion IDs smaller than MAGIC_SESSION_ID. In this case,
			//we must not overwrite it:
			if (_dwSessionId != MAGIC_SESSION_ID && _dwSessionId != 0)
				dwCurrentSessionId = _dwSessionId;

			// When the gateway is disconnected outside a session login, the temporary ID is
			// dropped so that an ID from an earlier connection is not sent again.
			if (!_duringLoginWithSession && !_gateway.IsConnected)
			{
				_tempSessionIdDuringLogin = 0;
			}

			if (dwCurrentSessionId == MAGIC_SESSION_ID && _tempSessionIdDuringLogin != 0)
				dwCurrentSessionId = _tempSessionIdDuringLogin;

			ERROR tmpErrorValue = DeviceLoginWithCreateSession(dwCurrentSessionId);
			if ((tmpErrorValue == ERROR.Ok) && needLoginAfterSessionCreated)
			{
				// Full Login after the session login
				InteractiveLogin();
			}
			return tmpErrorValue;
		}

		/// <summary>
		/// The request carries the crypt type in tag 34 and, when a challenge is held, the
		/// challenge in tag 35. Under tag 129 it carries the user name in tag 16 and, only for XOR
		/// with a nonzero challenge, an encrypted password in tag 17.
		/// </summary>
		private ERROR DeviceLoginXor(uint dwCurrentSessionId)
		{
			ITaggedServiceWriter serviceWriter = new TaggedServiceWriter(_channel.CommunicationBufferSize, 
				0xCD55, 
				_channel.ByteOrder, 1, 2, dwCurrentSessionId);

			// add crypt type:
			((IComplexNodeWriter)serviceWriter).AddDataTag(34, ContentAlignment.Align40).Write((uint)_cryptTypeToUse);

			if (_dwChallenge != 0)
			{
				((IComplexNodeWriter)serviceWriter).AddDataTag(35, ContentAlignment.Align40).Write(_dwChallenge);
			}

			// add username:
			IComplexNodeWriter cw = ((IComplexNodeWriter)serviceWriter).AddComplexTag(129);
			IDataNodeWriter n = cw.AddDataTag(16, ContentAlignment.Align42);
			// The user name encoding is chosen by CommonHelper for this device.
			n.Write(_stUsername, CommonHelper.GetUserAndGroupEncoding(this));
			n.AlignWithFillByte(0);

			// add password:
			if (_dwChallenge != 0 && _cryptTypeToUse == CryptType.XOR)
			{
				// The password is encrypted with the stored challenge; no server value or salt is
				// passed on this path.
				byte[] EncryptedPassword = APEnvironment.SecurityEncryptionService.EncryptPassword(1u, 
					_stPassword,
					new byte[0], 
					string.Empty,
					_dwChallenge, 
					null);
				IDataNodeWriter dw = cw.AddDataTag(17, ContentAlignment.Align40);
				dw.Write(EncryptedPassword);
			}

			// execute service:
			ERROR eResult = ERROR.Failed;

			DeviceLoginState state = new DeviceLoginState();
			IServiceReader serviceReader = EndExecuteService(BeginExecuteService(serviceWriter, null, state));
			// Result, session ID and flags can arrive under root tag 130 or 65410 and are handled
			// the same way. Root tags 34/65314 and 35/65315 store the device's crypt type and
			// challenge in the fields this method reads when it builds a request.
			foreach (IServiceTagReader rootTag in serviceReader)
			{
				switch (rootTag.TagId)
				{
					case 130:
						foreach (IServiceTagReader subTag in rootTag)
						{
							switch (subTag.TagId)
							{
								case 32:
									eResult = (ERROR)subTag.ReadUShort();
									if (eResult == ERROR.Ok)
									{
										// Only an Ok result records the current credentials as the
										// last valid pair.
										_stUsernameLastValid = _stUsername;
										_stPasswordLastValid = _stPassword;
									}
									break;
								case 33:
									_dwSessionId = subTag.ReadUInt();
									break;
								case 36:
									_flags = (TargetProperties)subTag.ReadUInt();
									break;
								default: 
									break;
							}
						}
						break;
					case 65410:
						foreach (IServiceTagReader subTag in rootTag)
						{
							switch (subTag.TagId)
							{
								case 32:
									eResult = (ERROR)subTag.ReadUShort();
									if (eResult == ERROR.Ok)
									{
										_stUsernameLastValid = _stUsername;
										_stPasswordLastValid = _stPassword;
									}
									break;
								case 33:
									_dwSessionId = subTag.ReadUInt();
									break;
								case 36:
									_flags = (TargetProperties)subTag.ReadUInt();
									break;
								default: 
									break;
							}
						}
						break;
					case 34:
						_cryptTypeToUse = (CryptType)rootTag.ReadUInt();
						break;
					case 35:
						_dwChallenge = rootTag.ReadUInt();
						break;
					case 65314:
						_cryptTypeToUse = (CryptType)rootTag.ReadUInt();
						break;
					case 65315:
						_dwChallenge = rootTag.ReadUInt();
						break;
					default:
						break;
				}
			}

			return eResult;
		}

		/// <summary>
		/// _duringLoginWithSession is set before anything is sent. At the end it is cleared only
		/// when this is not a re-login.
		/// </summary>
		private ERROR DeviceLoginWithCreateSession(uint dwCurrentSessionId)
		{
			_duringLoginWithSession = true;

			// Unknown whether RTS supports Session Services or not
			if (dwCurrentSessionId == MAGIC_SESSION_ID)
			{
				// Send Session Command
				ITaggedServiceWriter createClientSessionServiceWriter = new TaggedServiceWriter(_channel.CommunicationBufferSize, 
					                                                                            0xCD55, 
																								_channel.ByteOrder, 1, 10, dwCurrentSessionId);

				IComplexNodeWriter cw = ((IComplexNodeWriter)createClientSessionServiceWriter).AddComplexTag(131);

				// The client type defaults to the programming-system constant and is replaced when
				// the gateway driver implements ICustomClientType.
				uint u32CustomClientType = SESS_INFO_CLIENT_TYPE_PROGRAMMING_SYSTEM;
				// Check if we have a custom client type
				ICustomClientType aCustomClientType = _gateway.Driver as ICustomClientType;
				if (aCustomClientType != null)
				{
					u32CustomClientType = aCustomClientType.CustomClientType;
				}
				
				// Send Client Type
				cw.AddDataTag(64, ContentAlignment.Align40).Write(u32CustomClientType);

				// Write name of the product
				IDataNodeWriter productNameWriter = cw.AddDataTag(65, ContentAlignment.Align40);
				productNameWriter.Write(((IEngine3)APEnvironment.Engine).OEMCustomization.ProductName, 
					                    Encoding.UTF8);				
				productNameWriter.AlignWithFillByte(0);

				// Write name of the OEM
				string strOEMCompany = "";
				// The company string comes from the OEM customization value "Company" when
				// present, otherwise from the executing assembly's AssemblyCompanyAttribute, and
				// otherwise stays empty.
				if (((IEngine3)APEnvironment.Engine).OEMCustomization.HasValue(null, "Company"))
				{
					strOEMCompany = ((IEngine3)APEnvironment.Engine).OEMCustomization.GetStringValue(null, "Company");
				}
				else
				{
					var attributeArray =
						  System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(
							  typeof(System.Reflection.AssemblyCompanyAttribute), false);
					if (attributeArray.Length > 0)
					{
						strOEMCompany = (attributeArray[0] as System.Reflection.AssemblyCompanyAttribute)?.Company;
					}
				}
				IDataNodeWriter strOEMCompanyWriter = cw.AddDataTag(66, ContentAlignment.Align40);
				strOEMCompanyWriter.Write(strOEMCompany, Encoding.UTF8);
				strOEMCompanyWriter.AlignWithFillByte(0);

				// Write profile name
				IDataNodeWriter strProfile = cw.AddDataTag(68, ContentAlignment.Align40);
				strProfile.Write(APEnvironment.ProfileName, Encoding.UTF8);
				strProfile.AlignWithFillByte(0);

				// Write Name of the Computer
				IDataNodeWriter strMachineName = cw.AddDataTag(67, ContentAlignment.Align40);

				string fullDomainName;

				// The machine name gets "." plus the domain name appended, so "PC1" with the
				// domain "corp.local" becomes "PC1.corp.local". If the domain lookup throws,
				// nothing is appended.
				try
				{
					fullDomainName = "." + IPGlobalProperties.GetIPGlobalProperties().DomainName;
				}
				catch
				{
					fullDomainName = "";
				}

				string machineName = System.Environment.MachineName + fullDomainName;
				strMachineName.Write(machineName, Encoding.UTF8);
				strMachineName.AlignWithFillByte(0);

				// Write Version ID
				IDataNodeWriter strVersionID = cw.AddDataTag(69, ContentAlignment.Align40);
				// The version sent is that of the executing assembly.
				string clientVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
				strVersionID.Write(clientVersion, Encoding.UTF8);
				strVersionID.AlignWithFillByte(0);

				// write encryption type that we support
				((IComplexNodeWriter)createClientSessionServiceWriter).AddDataTag(70, ContentAlignment.Align40).Write((uint)_supportedCryptType);

				// Execute Service
				DeviceLoginState state = new DeviceLoginState();
				// The reply can set the session ID in tag 33 and the crypt type the device chose
				// in tag 70, or report an error in tag 65407.
				IServiceReader createClientSessionServiceReader = EndExecuteService(BeginExecuteService(createClientSessionServiceWriter, null, state));
				foreach (IServiceTagReader rootTag in createClientSessionServiceReader)
				{
					switch (rootTag.TagId)
					{
						case 33:
							// The new ID is passed on to the login below and is also kept in
							// _tempSessionIdDuringLogin, so DeviceLogin can reuse it if this
							// attempt fails.
							dwCurrentSessionId = rootTag.ReadUInt();
							_tempSessionIdDuringLogin = dwCurrentSessionId;
							break;
						case 70:
							// Get the encryption type used
							_cryptTypeToUse = (CryptType)rootTag.ReadUInt();
							break;
						case 65407:
							ERROR eResult = (ERROR)rootTag.ReadUShort();
							// L7UnknownCmd makes runtimes at or above RTS_VERSION_35160 return
							// Failed, while older runtimes fall back to XOR. Any other non-Ok code
							// is returned without a login.
							if (eResult == ERROR.L7UnknownCmd)
							{
								//Gateway is unable to open a reliable server connection => no sessions (old RTS) => Fallback to old functions:
								if (RuntimeSystemVersion >= Constants.RTS_VERSION_35160)
								{
									return ERROR.Failed;
								}
								_cryptTypeToUse = CryptType.XOR;
							}
							else if(eResult != ERROR.Ok)
							{
								return eResult;
							}
							//Do not handle ERROR.Ok - SESSION_INFO tag shall have been projected.
							break;						
					} // switch
				}
			}

			ERROR tmpErrorValue;
			// XOR or a zero crypt type leads to the XOR login, ASYMMETRIC leads to the two-phase
			// login, and any other value returns Failed.
			if (_cryptTypeToUse == CryptType.XOR || (uint)_cryptTypeToUse <= 0)
			{
				tmpErrorValue = DeviceLoginXor(dwCurrentSessionId);
			}
			else if (_cryptTypeToUse == CryptType.ASYMMETRIC)
			{
				tmpErrorValue = DeviceLoginAsymmetric(dwCurrentSessionId);
			}
			else
			{
				tmpErrorValue = ERROR.Failed;
			}

			if (!_reLogin)
				_duringLoginWithSession = false;
			return tmpErrorValue;
		}
		/// <summary>
		/// In phase one the method sends the crypt type and sequence number 1 and collects the salt
		/// from tag 39, the server value from tag 38 and a result code. Phase two runs only on
		/// Pending and sends sequence number 2, the user name and a value computed from the
		/// password, server value and salt. The session ID is stored in _dwSessionId, and the
		/// temporary ID cleared, only when the final result is Ok, PasswordChangeRequired or
		/// ActivateUserMgt.
		/// </summary>
		private ERROR DeviceLoginAsymmetric(uint dwCurrentSessionId)
		{
			ERROR eResult = ERROR.Ok;
			// sequence number:            
			uint uiSequenceNumber = 1;
			// build request to move authentication situation forward 
			ITaggedServiceWriter serviceWriter = new TaggedServiceWriter(_channel.CommunicationBufferSize, 0xCD55, _channel.ByteOrder, 1, 2, dwCurrentSessionId);
			// add crypt type:
			((IComplexNodeWriter)serviceWriter).AddDataTag(34, ContentAlignment.Align40).Write((uint)_cryptTypeToUse);
			((IComplexNodeWriter)serviceWriter).AddDataTag(37, ContentAlignment.Align40).Write(uiSequenceNumber);

			// execute service:
			DeviceLoginState state = new DeviceLoginState();
			IServiceReader logInPhaseOneServiceReader = EndExecuteService(BeginExecuteService(serviceWriter, null, state));
			string stSalt = string.Empty;
			byte[] arrayServerValue = new byte[0];
			foreach (IServiceTagReader rootTag in logInPhaseOneServiceReader)
			{
				switch (rootTag.TagId)
				{
					case 65410:
						foreach (IServiceTagReader subTag in rootTag)
						{
							switch (subTag.TagId)
							{
								case 32:
									eResult = (ERROR)subTag.ReadUShort();
									break;
								case 33:
									dwCurrentSessionId = subTag.ReadUInt();
									break;
								case 36:
									_flags = (TargetProperties)subTag.ReadUInt();
									break;
							}
						}
						break;
					case 39:
						stSalt = rootTag.ReadString(Encoding.UTF8);
						break;
					case 38:
						arrayServerValue = rootTag.ReadBytes();
						break;
					case 65407:
						eResult = (ERROR)rootTag.ReadUShort();
						break;
				}
			}
			// Pending from phase one is the only result that leads to phase two; any other result
			// is final.
			if (eResult == ERROR.Pending)
			{
				uiSequenceNumber = uiSequenceNumber + 1;
				ITaggedServiceWriter phaseTwoServiceWriter = new TaggedServiceWriter(_channel.CommunicationBufferSize, 0xCD55, _channel.ByteOrder, 1, 2, dwCurrentSessionId);
				((IComplexNodeWriter)phaseTwoServiceWriter).AddDataTag(34, ContentAlignment.Align40).Write((uint)_cryptTypeToUse);
				((IComplexNodeWriter)phaseTwoServiceWriter).AddDataTag(37, ContentAlignment.Align40).Write(uiSequenceNumber);
				IComplexNodeWriter cw = ((IComplexNodeWriter)phaseTwoServiceWriter).AddComplexTag(129);
				
				// add username:
				IDataNodeWriter n = cw.AddDataTag(16, ContentAlignment.Align42);
				n.Write(_stUsername, CommonHelper.GetUserAndGroupEncoding(this));
				n.AlignWithFillByte(0);

				// add encrypted password:
				EncryptionContext encryptionContext = new EncryptionContext();
				// The encryption context gives the encryption service a reference to this device.
				encryptionContext.OnlineDevice = this;
				byte[] arrayClientValue = APEnvironment.SecurityEncryptionService.EncryptPassword(2u, _stPassword,
					 arrayServerValue, stSalt, 0, encryptionContext);

				IDataNodeWriter nw = cw.AddDataTag(17, ContentAlignment.Align40);
				nw.Write(arrayClientValue);
				nw.AlignWithFillByte(0);

				//Don't send clear crypt type and challenge when doing re-login.
				_newAuthentication = !_reLogin;

				// execute service: 
				IServiceReader serviceReader = EndExecuteService(BeginExecuteService(phaseTwoServiceWriter, null, state));
				// _newAuthentication is reset right after the phase-two exchange, so it affects
				// only that one request.
				_newAuthentication = false;
				foreach (IServiceTagReader rootTag in serviceReader)
				{
					if (rootTag.TagId == 65410)
					{
						foreach (IServiceTagReader subTag in rootTag)
						{
							switch (subTag.TagId)
							{
								case 32:
									eResult = (ERROR)subTag.ReadUShort();
									if (eResult == ERROR.Ok)
									{
										// As in the XOR login, credentials are recorded as last
										// valid only on an Ok result.
										_stUsernameLastValid = _stUsername;
										_stPasswordLastValid = _stPassword;
									}
									break;
								case 33:
									dwCurrentSessionId = subTag.ReadUInt();
									break;
								case 36:
									_flags = (TargetProperties)subTag.ReadUInt();
									break;
							}
						}
					}
				}
			}
			// PasswordChangeRequired and ActivateUserMgt still commit the session, so the caller
			// can act on them within that session.
			if(eResult==ERROR.Ok ||
				eResult== ERROR.PasswordChangeRequired||
				eResult== ERROR.ActivateUserMgt)
			{
				_dwSessionId = dwCurrentSessionId;
				_tempSessionIdDuringLogin = 0;
			}
			return eResult;
		}
    }
}
