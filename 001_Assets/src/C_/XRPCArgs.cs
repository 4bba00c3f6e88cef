using XRPC;
using DRADAVIO;
using Serializer = XDR.Translator.Serializer;

namespace DRADAVIO.Client._XRPCArgs {

  /**
   * 방 정보를 갱신합니다. 방 정보의 구조는 createRoomInfo() 함수를 참고하십시오.
   * @see World#ensureRoom
   * @param roomInfo.roomViewId uint 방 번호이자 RoomView ID
   * @param roomInfo.position uint 리스트상 위치
   * @param optionsInfo.roomId optional uint 방 아이디
   * @param optionsInfo.roomNo optional uint 방 번호
   * @param optionsInfo.title optional string 방제목
   * @param optionsInfo.hasPassword optional bool 비밀번호 여부
   * @param optionsInfo.curUsers optional uint 현재 입장한 유저 수
   * @param optionsInfo.curMales optional uint 현재 입장한 남자 수
   * @param optionsInfo.curFemales optional uint 현재 입장한 여자 수
   * @param optionsInfo.maxUsers optional uint 최대 입장가능한 유저 수
   * @param optionsInfo.roomState optional uint 방 상태
   * @param optionsInfo.gameState optional uint 게임 상태
   * @param optionsInfo.creationTime optional int 방 생성 시각
   */
  internal sealed class Args_XLC_UpdateRoomInfo_1 : XRPC.IMessage {
    /// <summary>
    /// The same layout, field for field, as Args_XLC_AddRoomInfo_1. Only the name returned by
    /// GetName differs.
    /// </summary>
    public uint roomViewId;
    public uint position;
    public uint roomId;
    public uint roomNo;
    public string title;
    public bool hasPassword;
    public uint curUsers;
    public uint curMales;
    public uint curFemales;
    public uint maxUsers;
    public uint roomState;
    public uint gameState;
    public int creationTime;
    /// <summary>
    /// The new modifier hides a base member of the same name. Code that holds this object through
    /// an XRPC.IMessage reference reaches the base member, not this list. The list is always
    /// written after every named field.
    /// </summary>
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_UpdateRoomInfo_1() {}
    /// <summary>
    /// The name is a literal, so renaming the class leaves it unchanged.
    /// </summary>
    public override string GetName() { return "Args_XLC_UpdateRoomInfo_1"; }
    public override int GetLength() {
      int __len__ = 0;
      // Summed in the order Save writes the fields, so the two methods can be checked against each
      // other line by line.
      __len__ += Serializer.GetUIntLength( roomViewId );
      __len__ += Serializer.GetUIntLength( position );
      __len__ += Serializer.GetUIntLength( roomId );
      __len__ += Serializer.GetUIntLength( roomNo );
      // The title is measured as UTF-8 bytes, not characters. A two-syllable Hangul title is 6
      // bytes of text, not 2.
      __len__ += Serializer.GetStringLength( title, "utf-8" );
      __len__ += Serializer.GetBooleanLength( hasPassword );
      __len__ += Serializer.GetUIntLength( curUsers );
      __len__ += Serializer.GetUIntLength( curMales );
      __len__ += Serializer.GetUIntLength( curFemales );
      __len__ += Serializer.GetUIntLength( maxUsers );
      __len__ += Serializer.GetUIntLength( roomState );
      __len__ += Serializer.GetUIntLength( gameState );
      __len__ += Serializer.GetIntLength( creationTime );
      // These four bytes are the contentData count that Save writes with stream.Write(int) ahead
      // of the bytes themselves. GetLength has to mirror Save term for term, or the length it
      // reports will not match the bytes actually written.
      __len__ += sizeof(int);

      // Each content byte is sized on its own. With 3 content bytes, this adds three GetByteLength
      // terms on top of the 4 bytes for the count.
      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    /// <summary>
    /// Fields go out in declaration order with no tags or presence markers, so Load must read the
    /// same types in the same order. Adding, removing or reordering a field changes the layout for
    /// both ends. Every field the header calls optional is still written every time.
    /// </summary>
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveUInt( stream, roomViewId );
      Serializer.SaveUInt( stream, position );
      Serializer.SaveUInt( stream, roomId );
      Serializer.SaveUInt( stream, roomNo );
      // The encoding name must match the one in GetLength and Load, or the reported length and the
      // decoded text drift apart.
      Serializer.SaveString( stream, title, "utf-8" );
      Serializer.SaveBoolean( stream, hasPassword );
      Serializer.SaveUInt( stream, curUsers );
      Serializer.SaveUInt( stream, curMales );
      Serializer.SaveUInt( stream, curFemales );
      Serializer.SaveUInt( stream, maxUsers );
      Serializer.SaveUInt( stream, roomState );
      Serializer.SaveUInt( stream, gameState );
      // creationTime is a signed int and the last named field, so the contentData count follows it
      // directly.
      Serializer.SaveInt( stream, creationTime );
      // BinaryWriter writes an int little-endian, so on a little-endian host the count is
      // byte-swapped first and reaches the stream in network order. A count of 3 goes out as 00 00
      // 00 03. Load undoes this with NetworkToHostOrder, so the two sides must change together.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    /// <summary>
    /// Reads exactly what Save wrote, in the same order. Each loaded string passes through
    /// DRADAVIOUtils.MakeStringNonNull before it is stored.
    /// </summary>
    public override void Load(System.IO.BinaryReader stream) {
      roomViewId = Serializer.LoadUInt( stream );
      position = Serializer.LoadUInt( stream );
      roomId = Serializer.LoadUInt( stream );
      roomNo = Serializer.LoadUInt( stream );
      title = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      hasPassword = Serializer.LoadBoolean( stream );
      curUsers = Serializer.LoadUInt( stream );
      curMales = Serializer.LoadUInt( stream );
      curFemales = Serializer.LoadUInt( stream );
      maxUsers = Serializer.LoadUInt( stream );
      roomState = Serializer.LoadUInt( stream );
      gameState = Serializer.LoadUInt( stream );
      creationTime = Serializer.LoadInt( stream );

      // Cleared first, so loading into a reused instance replaces the earlier bytes instead of
      // appending to them.
      contentData.Clear();
      // The count arrives in network order and is swapped back to host order. If it is zero or
      // negative, the loop never runs and the list stays empty. If the stream ends before four
      // bytes, ReadInt32 throws EndOfStreamException.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 로비에 있는 유저의 정보를 갱신합니다. 유저 객체의 구조는 createUserInfo() 함수를 참고하십시오.
   * @see World#ensureUser
   * @param userInfo.userViewId uint 유저 일련번호이자 UserView ID
   * @param userInfo.position uint 리스트상 위치
   * @param optionsInfo.usn optional ulong 유일한 일련번호 (누적 명예 점수 기준)
   * @param optionsInfo.userId optional string 로그인 아이디
   * @param optionsInfo.nick optional string 닉네임
   * @param optionsInfo.age optional byte 나이
   * @param optionsInfo.gender optional byte 성별
   * @param optionsInfo.avatarId optional string 아바타 ID
   */
  internal sealed class Args_XLC_UpdateLobbyUser_1 : XRPC.IMessage {
    /// <summary>
    /// The same layout, field for field, as Args_XLC_AddLobbyUser_1. usn is the only 64-bit field.
    /// </summary>
    public uint userViewId;
    public uint position;
    public ulong usn;
    public string userId;
    public string nick;
    public byte age;
    public byte gender;
    public string avatarId;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_UpdateLobbyUser_1() {}
    public override string GetName() { return "Args_XLC_UpdateLobbyUser_1"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetUIntLength( userViewId );
      __len__ += Serializer.GetUIntLength( position );
      // usn is unsigned 64-bit. It is sized, written and read with the ULong methods, and
      // switching any one of them alone shifts every later field.
      __len__ += Serializer.GetULongLength( usn );
      __len__ += Serializer.GetStringLength( userId, "utf-8" );
      __len__ += Serializer.GetStringLength( nick, "utf-8" );
      __len__ += Serializer.GetByteLength( age );
      __len__ += Serializer.GetByteLength( gender );
      __len__ += Serializer.GetStringLength( avatarId, "utf-8" );
      // The count prefix for contentData, matching the stream.Write(int) in Save.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveUInt( stream, userViewId );
      Serializer.SaveUInt( stream, position );
      Serializer.SaveULong( stream, usn );
      Serializer.SaveString( stream, userId, "utf-8" );
      Serializer.SaveString( stream, nick, "utf-8" );
      Serializer.SaveByte( stream, age );
      Serializer.SaveByte( stream, gender );
      Serializer.SaveString( stream, avatarId, "utf-8" );
      // The count goes out in network order; Load swaps it back.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      userViewId = Serializer.LoadUInt( stream );
      position = Serializer.LoadUInt( stream );
      usn = Serializer.LoadULong( stream );
      userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      nick = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      age = Serializer.LoadByte( stream );
      gender = Serializer.LoadByte( stream );
      avatarId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));

      // Cleared so a reused instance does not keep bytes from an earlier load.
      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 방 정보를 목록에 추가합니다.
   * @see World#addRoom
   * @param roomInfo.roomViewId uint 방 번호이자 RoomView ID
   * @param roomInfo.position uint 리스트상 위치
   * @param optionsInfo.roomId optional uint 방 아이디
   * @param optionsInfo.roomNo optional uint 방 번호
   * @param optionsInfo.title optional string 방제목
   * @param optionsInfo.hasPassword optional bool 비밀번호 여부
   * @param optionsInfo.curUsers optional uint 현재 입장한 유저 수
   * @param optionsInfo.curMales optional uint 현재 입장한 남자 수
   * @param optionsInfo.curFemales optional uint 현재 입장한 여자 수
   * @param optionsInfo.maxUsers optional uint 최대 입장가능한 유저 수
   * @param optionsInfo.roomState optional uint 방 상태
   * @param optionsInfo.gameState optional uint 게임 상태
   * @param optionsInfo.creationTime optional int 방 생성 시각
   */
  internal sealed class Args_XLC_AddRoomInfo_1 : XRPC.IMessage {
    /// <summary>
    /// The same layout, field for field, as Args_XLC_UpdateRoomInfo_1. A change to one of the two
    /// only stays consistent if it is made to both.
    /// </summary>
    public uint roomViewId;
    public uint position;
    public uint roomId;
    public uint roomNo;
    public string title;
    public bool hasPassword;
    public uint curUsers;
    public uint curMales;
    public uint curFemales;
    public uint maxUsers;
    public uint roomState;
    public uint gameState;
    public int creationTime;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_AddRoomInfo_1() {}
    public override string GetName() { return "Args_XLC_AddRoomInfo_1"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetUIntLength( roomViewId );
      __len__ += Serializer.GetUIntLength( position );
      __len__ += Serializer.GetUIntLength( roomId );
      __len__ += Serializer.GetUIntLength( roomNo );
      __len__ += Serializer.GetStringLength( title, "utf-8" );
      __len__ += Serializer.GetBooleanLength( hasPassword );
      __len__ += Serializer.GetUIntLength( curUsers );
      __len__ += Serializer.GetUIntLength( curMales );
      __len__ += Serializer.GetUIntLength( curFemales );
      __len__ += Serializer.GetUIntLength( maxUsers );
      __len__ += Serializer.GetUIntLength( roomState );
      __len__ += Serializer.GetUIntLength( gameState );
      __len__ += Serializer.GetIntLength( creationTime );
      // The count prefix for contentData, written by stream.Write(int) in Save.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveUInt( stream, roomViewId );
      Serializer.SaveUInt( stream, position );
      Serializer.SaveUInt( stream, roomId );
      Serializer.SaveUInt( stream, roomNo );
      Serializer.SaveString( stream, title, "utf-8" );
      Serializer.SaveBoolean( stream, hasPassword );
      Serializer.SaveUInt( stream, curUsers );
      Serializer.SaveUInt( stream, curMales );
      Serializer.SaveUInt( stream, curFemales );
      Serializer.SaveUInt( stream, maxUsers );
      Serializer.SaveUInt( stream, roomState );
      Serializer.SaveUInt( stream, gameState );
      Serializer.SaveInt( stream, creationTime );
      // The count is converted to network order, so it must be read back with NetworkToHostOrder.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      roomViewId = Serializer.LoadUInt( stream );
      position = Serializer.LoadUInt( stream );
      roomId = Serializer.LoadUInt( stream );
      roomNo = Serializer.LoadUInt( stream );
      title = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      hasPassword = Serializer.LoadBoolean( stream );
      curUsers = Serializer.LoadUInt( stream );
      curMales = Serializer.LoadUInt( stream );
      curFemales = Serializer.LoadUInt( stream );
      maxUsers = Serializer.LoadUInt( stream );
      roomState = Serializer.LoadUInt( stream );
      gameState = Serializer.LoadUInt( stream );
      creationTime = Serializer.LoadInt( stream );

      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 주어진 방을 방 목록에서 지웁니다.
   * @see World#removeRoom
   * @param roomViewId uint 방 번호이자 RoomView ID
   * @param roomNo uint 방 번호
   */
  internal sealed class Args_XLC_RemoveRoomInfo_1 : XRPC.IMessage {
    /// <summary>
    /// Only the two keys are carried. roomViewId comes before roomNo, and Load reads them in that
    /// order.
    /// </summary>
    public uint roomViewId;
    public uint roomNo;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_RemoveRoomInfo_1() {}
    public override string GetName() { return "Args_XLC_RemoveRoomInfo_1"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetUIntLength( roomViewId );
      __len__ += Serializer.GetUIntLength( roomNo );
      // The count prefix for contentData.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveUInt( stream, roomViewId );
      Serializer.SaveUInt( stream, roomNo );
      // The count goes out in network order; Load swaps it back.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      roomViewId = Serializer.LoadUInt( stream );
      roomNo = Serializer.LoadUInt( stream );

      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 로비 유저 목록에 유저를 추가합니다.
   * @param userInfo.userViewId uint 유저 일련번호이자 UserView ID
   * @param userInfo.position uint 리스트상 위치
   * @param optionsInfo.usn optional ulong 유일한 일련번호 (누적 명예 점수 기준)
   * @param optionsInfo.userId optional string 로그인 아이디
   * @param optionsInfo.nick optional string 닉네임
   * @param optionsInfo.age optional byte 나이
   * @param optionsInfo.gender optional byte 성별
   * @param optionsInfo.avatarId optional string 아바타 ID
   */
  internal sealed class Args_XLC_AddLobbyUser_1 : XRPC.IMessage {
    /// <summary>
    /// The same layout, field for field, as Args_XLC_UpdateLobbyUser_1.
    /// </summary>
    public uint userViewId;
    public uint position;
    public ulong usn;
    public string userId;
    public string nick;
    public byte age;
    public byte gender;
    public string avatarId;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_AddLobbyUser_1() {}
    public override string GetName() { return "Args_XLC_AddLobbyUser_1"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetUIntLength( userViewId );
      __len__ += Serializer.GetUIntLength( position );
      __len__ += Serializer.GetULongLength( usn );
      __len__ += Serializer.GetStringLength( userId, "utf-8" );
      __len__ += Serializer.GetStringLength( nick, "utf-8" );
      __len__ += Serializer.GetByteLength( age );
      __len__ += Serializer.GetByteLength( gender );
      __len__ += Serializer.GetStringLength( avatarId, "utf-8" );
      // The count prefix for contentData.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveUInt( stream, userViewId );
      Serializer.SaveUInt( stream, position );
      Serializer.SaveULong( stream, usn );
      Serializer.SaveString( stream, userId, "utf-8" );
      Serializer.SaveString( stream, nick, "utf-8" );
      Serializer.SaveByte( stream, age );
      Serializer.SaveByte( stream, gender );
      Serializer.SaveString( stream, avatarId, "utf-8" );
      // The count goes out in network order; Load swaps it back.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      userViewId = Serializer.LoadUInt( stream );
      position = Serializer.LoadUInt( stream );
      usn = Serializer.LoadULong( stream );
      userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      nick = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      age = Serializer.LoadByte( stream );
      gender = Serializer.LoadByte( stream );
      avatarId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));

      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 로비 유저 목록에서 주어진 유저를 지웁니다.
   * @param userViewId uint 유저 일련번호이자 UserView ID
   * @param usn ulong 유일한 일련번호 (누적 명예 점수 기준)
   */
  internal sealed class Args_XLC_RemoveLobbyUser_1 : XRPC.IMessage {
    /// <summary>
    /// userViewId is 32-bit and usn is 64-bit. Swapping their order or types changes where the
    /// contentData count is found.
    /// </summary>
    public uint userViewId;
    public ulong usn;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_RemoveLobbyUser_1() {}
    public override string GetName() { return "Args_XLC_RemoveLobbyUser_1"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetUIntLength( userViewId );
      __len__ += Serializer.GetULongLength( usn );
      // The count prefix for contentData.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveUInt( stream, userViewId );
      Serializer.SaveULong( stream, usn );
      // The count goes out in network order; Load swaps it back.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      userViewId = Serializer.LoadUInt( stream );
      usn = Serializer.LoadULong( stream );

      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 방 초대
   * @param usn ulong 유일한 일련번호 (누적 명예 점수 기준)
   * @param userInfo.userId optional string 로그인 아이디
   * @param userInfo.nick optional string 닉네임
   * @param userInfo.age optional byte 나이
   * @param userInfo.gender optional byte 성별
   * @param userInfo.avatarId optional string 아바타 ID
   * @param roomNo uint 방 번호
   * @param optionsInfo.title optional string 방제목
   * @param optionsInfo.hasPassword optional bool 비밀번호 여부
   * @param optionsInfo.curUsers optional uint 현재 입장한 유저 수
   * @param optionsInfo.curMales optional uint 현재 입장한 남자 수
   * @param optionsInfo.curFemales optional uint 현재 입장한 여자 수
   * @param optionsInfo.maxUsers optional uint 최대 입장가능한 유저 수
   * @param optionsInfo.roomState optional uint 방 상태
   * @param optionsInfo.gameState optional uint 게임 상태
   * @param optionsInfo.creationTime optional int 방 생성 시각
   * @param password string 입퇴장 암호 (보내는 용도로만 사용, 방 정보에 들어있지 않음)
   */
  internal sealed class Args_XLC_InviteToRoom_1 : XRPC.IMessage {
    /// <summary>
    /// User fields come first, then room fields, and password comes last before contentData.
    /// password is a separate field from hasPassword, and both are always written.
    /// </summary>
    public ulong usn;
    public string userId;
    public string nick;
    public byte age;
    public byte gender;
    public string avatarId;
    public uint roomNo;
    public string title;
    public bool hasPassword;
    public uint curUsers;
    public uint curMales;
    public uint curFemales;
    public uint maxUsers;
    public uint roomState;
    public uint gameState;
    public int creationTime;
    public string password;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_InviteToRoom_1() {}
    public override string GetName() { return "Args_XLC_InviteToRoom_1"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetULongLength( usn );
      __len__ += Serializer.GetStringLength( userId, "utf-8" );
      __len__ += Serializer.GetStringLength( nick, "utf-8" );
      __len__ += Serializer.GetByteLength( age );
      __len__ += Serializer.GetByteLength( gender );
      __len__ += Serializer.GetStringLength( avatarId, "utf-8" );
      __len__ += Serializer.GetUIntLength( roomNo );
      __len__ += Serializer.GetStringLength( title, "utf-8" );
      __len__ += Serializer.GetBooleanLength( hasPassword );
      __len__ += Serializer.GetUIntLength( curUsers );
      __len__ += Serializer.GetUIntLength( curMales );
      __len__ += Serializer.GetUIntLength( curFemales );
      __len__ += Serializer.GetUIntLength( maxUsers );
      __len__ += Serializer.GetUIntLength( roomState );
      __len__ += Serializer.GetUIntLength( gameState );
      __len__ += Serializer.GetIntLength( creationTime );
      // password is sized as UTF-8 bytes like the other strings. Its position just before the
      // count must match in Save and Load.
      __len__ += Serializer.GetStringLength( password, "utf-8" );
      // The count prefix for contentData.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveULong( stream, usn );
      Serializer.SaveString( stream, userId, "utf-8" );
      Serializer.SaveString( stream, nick, "utf-8" );
      Serializer.SaveByte( stream, age );
      Serializer.SaveByte( stream, gender );
      Serializer.SaveString( stream, avatarId, "utf-8" );
      Serializer.SaveUInt( stream, roomNo );
      Serializer.SaveString( stream, title, "utf-8" );
      Serializer.SaveBoolean( stream, hasPassword );
      Serializer.SaveUInt( stream, curUsers );
      Serializer.SaveUInt( stream, curMales );
      Serializer.SaveUInt( stream, curFemales );
      Serializer.SaveUInt( stream, maxUsers );
      Serializer.SaveUInt( stream, roomState );
      Serializer.SaveUInt( stream, gameState );
      Serializer.SaveInt( stream, creationTime );
      Serializer.SaveString( stream, password, "utf-8" );
      // The count goes out in network order; Load swaps it back.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      usn = Serializer.LoadULong( stream );
      userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      nick = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      age = Serializer.LoadByte( stream );
      gender = Serializer.LoadByte( stream );
      avatarId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      roomNo = Serializer.LoadUInt( stream );
      title = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      hasPassword = Serializer.LoadBoolean( stream );
      curUsers = Serializer.LoadUInt( stream );
      curMales = Serializer.LoadUInt( stream );
      curFemales = Serializer.LoadUInt( stream );
      maxUsers = Serializer.LoadUInt( stream );
      roomState = Serializer.LoadUInt( stream );
      gameState = Serializer.LoadUInt( stream );
      creationTime = Serializer.LoadInt( stream );
      password = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));

      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 방 초대
   * @param lobbyId uint 초대한 유저가 들어있는 로비의 ID
   * @param lobbyType uint 초대한 유저가 들어있는 로비의 종류
   * @param gameNo long 초대한 유저가 들어있는 게임의 번호
   * @param channelGroupId long 초대한 유저가 들어있는 채널의 ID
   * @param usn ulong 유일한 일련번호 (누적 명예 점수 기준)
   * @param userInfo.userId optional string 로그인 아이디
   * @param userInfo.nick optional string 닉네임
   * @param userInfo.age optional byte 나이
   * @param userInfo.gender optional byte 성별
   * @param userInfo.avatarId optional string 아바타 ID
   * @param roomNo uint 방 번호
   * @param optionsInfo.title optional string 방제목
   * @param optionsInfo.curUsers optional uint 현재 입장한 유저 수
   * @param optionsInfo.curMales optional uint 현재 입장한 남자 수
   * @param optionsInfo.curFemales optional uint 현재 입장한 여자 수
   * @param optionsInfo.maxUsers optional uint 최대 입장가능한 유저 수
   * @param optionsInfo.roomState optional uint 방 상태
   * @param optionsInfo.gameState optional uint 게임 상태
   * @param password string 입퇴장 암호 (보내는 용도로만 사용, 방 정보에 들어있지 않음)
   */
  internal sealed class Args_XLC_InviteToRoom_2 : XRPC.IMessage {
    /// <summary>
    /// Compared with Args_XLC_InviteToRoom_1, this layout starts with lobbyId, lobbyType, gameNo
    /// and channelGroupId, and carries neither hasPassword nor creationTime. The two layouts are
    /// not interchangeable on the stream.
    /// </summary>
    public uint lobbyId;
    public uint lobbyType;
    /// <summary>
    /// gameNo and channelGroupId are signed 64-bit, unlike usn, which is unsigned. Each uses the
    /// Long or ULong method family that matches its type.
    /// </summary>
    public long gameNo;
    public long channelGroupId;
    public ulong usn;
    public string userId;
    public string nick;
    public byte age;
    public byte gender;
    public string avatarId;
    public uint roomNo;
    public string title;
    public uint curUsers;
    public uint curMales;
    public uint curFemales;
    public uint maxUsers;
    public uint roomState;
    public uint gameState;
    public string password;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_InviteToRoom_2() {}
    public override string GetName() { return "Args_XLC_InviteToRoom_2"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetUIntLength( lobbyId );
      __len__ += Serializer.GetUIntLength( lobbyType );
      __len__ += Serializer.GetLongLength( gameNo );
      __len__ += Serializer.GetLongLength( channelGroupId );
      __len__ += Serializer.GetULongLength( usn );
      __len__ += Serializer.GetStringLength( userId, "utf-8" );
      __len__ += Serializer.GetStringLength( nick, "utf-8" );
      __len__ += Serializer.GetByteLength( age );
      __len__ += Serializer.GetByteLength( gender );
      __len__ += Serializer.GetStringLength( avatarId, "utf-8" );
      __len__ += Serializer.GetUIntLength( roomNo );
      __len__ += Serializer.GetStringLength( title, "utf-8" );
      __len__ += Serializer.GetUIntLength( curUsers );
      __len__ += Serializer.GetUIntLength( curMales );
      __len__ += Serializer.GetUIntLength( curFemales );
      __len__ += Serializer.GetUIntLength( maxUsers );
      __len__ += Serializer.GetUIntLength( roomState );
      __len__ += Serializer.GetUIntLength( gameState );
      __len__ += Serializer.GetStringLength( password, "utf-8" );
      // The count prefix for contentData.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveUInt( stream, lobbyId );
      Serializer.SaveUInt( stream, lobbyType );
      Serializer.SaveLong( stream, gameNo );
      Serializer.SaveLong( stream, channelGroupId );
      Serializer.SaveULong( stream, usn );
      Serializer.SaveString( stream, userId, "utf-8" );
      Serializer.SaveString( stream, nick, "utf-8" );
      Serializer.SaveByte( stream, age );
      Serializer.SaveByte( stream, gender );
      Serializer.SaveString( stream, avatarId, "utf-8" );
      Serializer.SaveUInt( stream, roomNo );
      Serializer.SaveString( stream, title, "utf-8" );
      Serializer.SaveUInt( stream, curUsers );
      Serializer.SaveUInt( stream, curMales );
      Serializer.SaveUInt( stream, curFemales );
      Serializer.SaveUInt( stream, maxUsers );
      Serializer.SaveUInt( stream, roomState );
      Serializer.SaveUInt( stream, gameState );
      Serializer.SaveString( stream, password, "utf-8" );
      // The count goes out in network order; Load swaps it back.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      lobbyId = Serializer.LoadUInt( stream );
      lobbyType = Serializer.LoadUInt( stream );
      gameNo = Serializer.LoadLong( stream );
      channelGroupId = Serializer.LoadLong( stream );
      usn = Serializer.LoadULong( stream );
      userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      nick = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      age = Serializer.LoadByte( stream );
      gender = Serializer.LoadByte( stream );
      avatarId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      roomNo = Serializer.LoadUInt( stream );
      title = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));
      curUsers = Serializer.LoadUInt( stream );
      curMales = Serializer.LoadUInt( stream );
      curFemales = Serializer.LoadUInt( stream );
      maxUsers = Serializer.LoadUInt( stream );
      roomState = Serializer.LoadUInt( stream );
      gameState = Serializer.LoadUInt( stream );
      password = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString( stream, "utf-8" ));

      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }

  /**
   * 강퇴당했음
   * @param errCode int 오류 코드
   */
  internal sealed class Args_XLC_KickLobbyUser_1 : XRPC.IMessage {
    /// <summary>
    /// errCode is a signed int and the only named field, so the contentData count directly follows
    /// its bytes.
    /// </summary>
    public int errCode;
    new public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List< byte >();
    public Args_XLC_KickLobbyUser_1() {}
    public override string GetName() { return "Args_XLC_KickLobbyUser_1"; }
    public override int GetLength() {
      int __len__ = 0;
      __len__ += Serializer.GetIntLength( errCode );
      // The count prefix for contentData.
      __len__ += sizeof(int);

      foreach (byte contentData_item in contentData) __len__ += Serializer.GetByteLength( contentData_item );
      return __len__;
    }
    public override void Save(System.IO.BinaryWriter stream) {
      Serializer.SaveInt( stream, errCode );
      // The count goes out in network order; Load swaps it back.
      stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
      foreach (byte contentData_item in contentData) Serializer.SaveByte( stream, contentData_item );
    }
    public override void Load(System.IO.BinaryReader stream) {
      errCode = Serializer.LoadInt( stream );

      contentData.Clear();
      // Swapped back to host order. A zero or negative count leaves the list empty.
      int contentData_length = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int contentData_index = 0; contentData_index < contentData_length; ++contentData_index) {
        byte contentData_item = Serializer.LoadByte( stream );
        contentData.Add( contentData_item );
      }
    }
  }
}
