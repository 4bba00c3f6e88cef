/*
 * Lays out a formatted string into pooled lines of letters, then turns those letters into one
 * glyph patch per character. The text Update walks the string once. It applies inline style
 * markers: U+FFFF opens the next escape from the escape array in order, and U+FFFE closes the
 * innermost open one. It breaks lines on newlines, width overflow and alignment or spacing
 * changes, and it truncates with dots at the line limit. It records each letter's size, position
 * and font mapping, plus each line's width and the overall extent. The clip Update must run
 * afterwards: it positions lines by alignment and pivot, builds or refreshes glyphs, keeps CharMap
 * reference counts, and releases glyphs of clipped lines and of pooled letters and lines left over
 * from earlier layouts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Escape = PatchForms.Escape;
using Style = PatchForms.Style;
using Align = PatchForms.Align;
using VAlign = PatchForms.VAlign;

public class StringPatch{
	/// <summary>
	/// Letters are pooled per line and reused across layouts. After rendering, _lastMapped is the
	/// CharMap whose reference count the glyph holds, and the render pass rebuilds the glyph
	/// whenever it differs from _mapped.
	/// </summary>
	public class Letter{
		public Patch _glyph;	// 字符的图形
		public PatchFont.CharMap _mapped;	// 字符对应的字库映射表
		public PatchFont.CharMap _lastMapped;	// 字符对应的字库映射表的副本
		public bool _ellipsis;
		public Vector2 _position;
		public Vector2 _size;
		public Word _word;	// 字符的样式表
	}
	[System.Flags]
	public enum Options{
		None = 0,
		WordWrap = 1,
		FullWidth = 2,
	}
	/// <summary>
	/// While a line is being laid out, _rect.width sums the advances of every letter but the last.
	/// _lastWidth and _lastAdvance hold the last letter's ink beyond that width and its advance.
	/// _count is the number of letters in use; _letters may hold more pooled entries.
	/// </summary>
	public class Line{
		public Align _align;
		public float _space;
		public float _y;
		public Rect _rect;
		public List<Letter> _letters = new List<Letter>();
		public float _lastAdvance;
		public float _lastWidth;
		public int _count;
		
		/// <summary>
		/// pivot is the anchor offset. For example, width 200, rect width 120 and pivot 100 give x
		/// = 40 - 100 = -60 for Center, 80 - 100 = -20 for Right, and -100 otherwise.
		/// </summary>
		public void AlignPivot(float width, float pivot){
			if(_align == Align.Center){
				_rect.x = (width - _rect.width) / 2f - pivot;
			}else if(_align == Align.Right){
				_rect.x = width - _rect.width - pivot;
			}else{
				_rect.x = -pivot;	// 定义显示区域的横坐标
			}
		}
		/// <summary>
		/// Places the line at its layout offset _y, shifted by half, all of, or one and a half
		/// times the total height for Upper, Middle or Lower respectively, minus the pivot.
		/// </summary>
		public void VAlignPivot(VAlign valign, float height, float pivot){
			if(valign == VAlign.Middle){
				_rect.y = (0f - _y) + height - pivot;
			}else if(valign == VAlign.Lower){
				_rect.y = (0f - _y) + height * 1.5f - pivot;	// 定义显示区域的纵坐标
			}else{
				_rect.y = (0f - _y) + height / 2f - pivot;
			}
		}
		/// <summary>
		/// Checks only the first _count letters, using their mapped characters rather than the
		/// source string.
		/// </summary>
		public bool ContainsAny(string characters){
			for(int i = 0; i < _count; i++){
				if(-1 < characters.IndexOf((char)_letters[i]._mapped._character)){
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Requires _count &gt; 0.
		/// </summary>
		public char lastCharacter{
			get{ return (char)_letters[_count - 1]._mapped._character; }
		}
		/// <summary>
		/// Also shrinks _letters, so the letter leaves this line's pool and can be inserted into
		/// another line.
		/// </summary>
		public Letter RemoveLast(){
			Letter letter = _letters[-- _count];
			_letters.RemoveAt(_count);
			return letter;
		}
		/// <summary>
		/// Reuses a pooled Letter when one exists past _count, and grows the list only when needed.
		/// </summary>
		public Letter AddLetter(){
			while(_letters.Count <= _count){
				_letters.Add(new Letter());
			}
			return _letters[_count ++];
		}
		/// <summary>
		/// Releases every pooled letter's glyph, not only those in use, and drops the glyph's
		/// CharMap once its count reaches zero and it maps no character.
		/// </summary>
		public void Clear(){
			for(int i = 0; i < _letters.Count; i++){
				Letter letter = _letters[i];
				if(letter._glyph != null){
					letter._glyph.Drop();
					PatchFont.CharMap charMap = letter._lastMapped;	// 将字符的映射计数减一
					if(--charMap._count <= 0 && letter._lastMapped._character == 0){
						letter._lastMapped.Drop();
					}
				}
			}
			_letters.Clear();
		}
	}
	/// <summary>
	/// A chain of style nodes that letters point to. Next reuses the following node and copies the
	/// current settings into it, so letters already holding this node keep their style while later
	/// letters get the changed one.
	/// </summary>
	public class Word{
		public int _font;	// 字符的字体
		public int _color;	// 字符的颜色
		public float _letterSpace;	// 字符的间隔
		public Word _next;
		public Word Next(){
			if(_next == null){
				_next = new Word();
			}
			_next._font = _font;
			_next._color = _color;
			_next._letterSpace = _letterSpace;
			return _next;
		}
	}
	
	const char OTHER_SYMBOL = '*';
	const string _punctuations = "";	// 避头标点
	const string _separators = " \t\r\n";	// 分隔符
	
	/// <summary>
	/// Its transform translation is the origin used for clipping, and new glyphs are picked from
	/// it.
	/// </summary>
	public Patch.Params _patched;
	public string _formed;	// 拼接后的全部字符串
	public Escape[] _escapes;
	public VAlign _valign;
	public Vector2 _extent = Vector2.zero;	// 绘制的宽和高
	/// <summary>
	/// _lines[0] always exists. Only the first _lineCount entries belong to the current layout.
	/// </summary>
	public List<Line> _lines;
	public int _lineCount = 0;
	public Word _word;
	
	public StringPatch(Patch.Params patched){
		_lines = new List<Line>(){ new Line() };
		_word = new Word();
		_patched = patched;
	}
	// 将对象的引用清除
	public void Drop(){
		_formed = null;
		_escapes = null;
		foreach(Line line in _lines){
			line.Clear();
		}
		if(1 < _lines.Count){
			_lines.RemoveRange(1, _lines.Count - 1);
		}
		_lineCount = 0;
		_word._next = null;
	}
	/// <summary>
	/// Keeps the layout and the glyphs themselves; only each glyph's cached state is cleared.
	/// </summary>
	public void Uncache(){
		_formed = null;
		_escapes = null;
		foreach(Line line in _lines){
			for(int i = 0; i < line._letters.Count; i++){
				Patch patch = line._letters[i]._glyph;	// 获取对应的Patch对象
				if(patch != null){
					patch.Uncache();
				}
			}
		}
	}
	public bool empty{
		get{ return _lineCount <= 0; }
	}
	public Line lastLine{
		get{ return _lines[_lineCount - 1]; }
	}
	// 将字符串格式化和将表情格式化，添加表情；定义字符的顶点、纹理坐标
	public void Update(PatchBlock.Text text, float lineHeight){
		Options options = Options.None;
		if(text._wordWrap){
			options |= Options.WordWrap;	// 激活单词的自动换行
		}
		if(text._fullWidth){
			options |= Options.FullWidth;
		}
		Update(text._formed, text._escapes, text._width, lineHeight, text._lineLimit, options);
	}
	// 将字符串格式化和将表情格式化，添加表情；定义字符的顶点、纹理坐标
	void Update(string formed, Escape[] escapes, float lineWidth, float lineHeight, int lineLimit, Options options){
		int orderStyleCount = 0;	// 样式出现的次数
		bool hasWord = false, hasNextLine = false;
		// lineAlign and lineSpace are pending values that BreakLine hands to the next line.
		// maxLineHeight tracks the tallest letter bottom seen on the current line.
		Line curLine = _lines[0];
		Align lineAlign = curLine._align;
		float lineSpace = curLine._space;
		float maxLineHeight = lineHeight;
		int offsetY = 0;
		
		Word curWord = _word;
		PatchWorker worker = PatchWorker.singleton;
		PatchFont curFont = worker._fonts[curWord._font];
		
		_formed = formed;
		// Cloned because escapes are consumed strictly in order by index, one per U+FFFF marker.
		_escapes = (Escape[])escapes.Clone();
		_extent.Set(0f, 0f);
		_lineCount = 0;
		curLine._count = 0;
		curLine._rect.Set(0f, 0f, 0f, 0f);
		List<Escape> escapeStack = new List<Escape>();	// 尚未结束的样式
		
		// 将Unicode代码大于0xFFFF的符号，设置为OTHER_SYMBOL
		_formed = Regex.Replace(_formed, "\uD83D[\uDC00-\uDFFF]|\uD83C[\uDC00-\uDFFF]|\uFFFD", OTHER_SYMBOL.ToString());
		for(int i = 0; i < _formed.Length; i++){
			char character = _formed[i];
			switch(character){
				case '\uFFFE':
				case '\uFFFF':	// 判断处理的字符是否为样式开始或样式结束
					Escape escape;
					// An opening marker takes the next escape; a closing one pops the value saved
					// when its style opened, restoring it.
					if(character == 65535){	// 设置样式开始
						escape = _escapes[orderStyleCount ++];
					}else{	// 设置样式结束
						escape = escapeStack[escapeStack.Count - 1];
						escapeStack.RemoveAt(escapeStack.Count - 1);
					}

					// The previous font is pushed so the matching end restores it. A new Word node
					// is started only if letters already use the current one.
					if(escape._style == Style.Font){
						if(character == 65535){	// 设置字体开始
							escapeStack.Add(new Escape(escape._style, curWord._font));	// 将字体逃逸符添加到列表中
						}
						if(curWord._font != escape._value){
							if(hasWord){
								curWord = curWord.Next();
								hasWord = false;
							}
							curWord._font = escape._value;
							curFont = worker._fonts[curWord._font];
						}
					}else if(escape._style == Style.Color){
						if(character == 65535){
							escapeStack.Add(new Escape(escape._style, curWord._color));
						}
						if(curWord._color != escape._value){
							if(hasWord){
								curWord = curWord.Next();
								hasWord = false;
							}
							curWord._color = escape._value;
						}
					}else if(escape._style == Style.Align){
						if(character == 65535){
							escapeStack.Add(new Escape(escape._style, (int)curLine._align));
						}
						if((int)curLine._align != escape._value){
							lineAlign = (Align)escape._value;
							if(curLine._count > 0){	// 一行中已添加了字符
								if(i < _formed.Length - 2 && _formed[i + 1] == '\r' && _formed[i + 2] == '\n'){
									i += 2;
								}else if(i < _formed.Length - 1 && _formed[i + 1] == '\n'){
									i ++;
								}
								goto case '\n';	// 处理换行符
							}
							curLine._align = lineAlign;
						}
					}else if(escape._style == Style.VAlign){
						_valign = (VAlign)escape._value;
					}else if(escape._style == Style.LetterSpace){
						if(character == 65535){
							escapeStack.Add(new Escape(escape._style, (int)curWord._letterSpace));
						}
						if(curWord._letterSpace != escape._value){
							if(hasWord){
								curWord = curWord.Next();
								hasWord = false;
							}
							curWord._letterSpace = escape._value;
						}
					}else if(escape._style == Style.LineSpace){
						if(character == 65535){
							escapeStack.Add(new Escape(escape._style, (int)curLine._space));
						}
						if(curLine._space != escape._value){
							lineSpace = escape._value;
							if(curLine._count <= 0){
								curLine._space = lineSpace;
							}else{
								if(i < _formed.Length - 2 && _formed[i + 1] == '\r' && _formed[i + 2] == '\n'){
									i += 2;
								}else if(i < _formed.Length - 1 && _formed[i + 1] == '\n'){
									i ++;
								}
								if(i + 1 < _formed.Length){	// 判断是否不是最后一个字符
									goto case '\n';
								}
							}
						}
					}
					continue;
				case '\r':	// 判断是否为回车
					break;
				// Once truncation has begun, newlines are ignored. The finished line's width gains
				// its last letter's ink, and its height is the larger of font height and tallest
				// letter, plus its spacing.
				case '\n':	// 判断是否为换行
					if(!hasNextLine){
						hasNextLine = EllipsisLine(ref i, lineLimit);
						if(!hasNextLine){	// 将下一行设置一个新行
							if(curLine._count > 0){
								curLine._rect.width += curLine._lastWidth;
							}
							curLine = BreakLine(curLine, Mathf.Max(curFont._height, maxLineHeight) + curLine._space, lineAlign, lineSpace);
						}
					}
					break;
				default:	// 添加其他字符
					// 将非法字符替换为OTHER_SYMBOL
					if(character > 55203 && character < 65280){
						character = OTHER_SYMBOL;
					}
					
					// Shifts ASCII digits and letters by a fixed 65248, so '0' (48) becomes 65296.
					if((options & Options.FullWidth) == Options.FullWidth){
						if(character >= '0' && character <= '9'){
							character = (char)(character + 65248);
						}else if(character >= 'A' && character <= 'Z'){
							character = (char)(character + 65248);
						}else if(character >= 'a' && character <= 'z'){
							character = (char)(character + 65248);
						}
					}
					// Characters are always mapped through the master font. The current font
					// supplies only the scale for that mapping.
					PatchFont tempFont = curFont.master;
					PatchFont.CharMap charMap = tempFont.MapChar(character);
					float fontScale = curFont.MapScale(charMap);
					
					if(curLine._count > 0){
						// The width test adds the pending advance plus the new letter's left
						// margin and width. With no positive lineWidth, lines never wrap by width.
						if(!hasNextLine && (0f < lineWidth && "".IndexOf(character) < 0) && curLine._rect.width + curLine._lastAdvance + (charMap._leftMargin + charMap._width) * fontScale > lineWidth){
							hasNextLine = EllipsisLine(ref i, lineLimit);
							if(hasNextLine){
								continue;
							}
							Line prevLine = curLine;
							prevLine._rect.width += prevLine._lastWidth;
							curLine = BreakLine(prevLine, Mathf.Max(curFont._height, maxLineHeight) + prevLine._space, lineAlign, lineSpace);
							// This step runs only if the broken line has a separator. It moves the
							// trailing run of non-separator letters, one at a time, to the front
							// of the new line.
							if((options & Options.WordWrap) == Options.WordWrap && prevLine.ContainsAny(_separators)){
								// 将最后一个单词移到下一行
								while(0 < prevLine._count && _separators.IndexOf(prevLine.lastCharacter) < 0){
									Letter letter = prevLine.RemoveLast();
									curLine._letters.Insert(0, letter);
									curLine._count ++;
								}
								// Rebases the moved letters so the first sits at x 0. For example,
								// a 100-wide line whose moved run starts at 70 becomes 70 wide,
								// and the new line starts 30 wide.
								if(curLine._count > 0){
									int offsetIndex = 0;
									Letter letter = curLine._letters[offsetIndex];
									float letterPx = letter._position.x;
									while(true){
										letter._position.x -= letterPx;
										if(++ offsetIndex >= curLine._count){
											break;
										}
										letter = curLine._letters[offsetIndex];
									}
									curLine._rect.width = prevLine._rect.width - letterPx;
									prevLine._rect.width = letterPx;
								}
							}
						}else{
							curLine._rect.width += curLine._lastAdvance;
						}
					}
					
					hasWord = true;
					Letter addLetter = curLine.AddLetter();
					addLetter._word = curWord;
					addLetter._ellipsis = hasNextLine;
					addLetter._size.Set(charMap._width * fontScale, charMap._height * fontScale);
					// y is the letter's bottom edge: top margin plus height plus one.
					addLetter._position.Set(curLine._rect.width + charMap._leftMargin * fontScale, charMap._topMargin * fontScale + addLetter._size.y + 1f);
					// Letters in the range 3584–3711 request extra vertical room. For example, a
					// 23-high letter gives ceil(23 / 2.3) = 10.
					if(character >= 3584 && character <= 3711){
						offsetY = Mathf.Max(offsetY, Mathf.CeilToInt(addLetter._size.y / 2.3f));
					}
					// The old mapping is remembered so the render pass can detect the change and
					// release its reference.
					if(addLetter._mapped != charMap){
						addLetter._lastMapped = addLetter._mapped;
						addLetter._mapped = charMap;
					}
					curLine._lastWidth = -curLine._rect.width + addLetter._position.x + addLetter._size.x;
					curLine._lastAdvance = charMap._horizontalAdvance * fontScale + curWord._letterSpace;
					
					// The first letter of each line resets maxLineHeight, so line heights are
					// measured per line.
					if(curLine._count == 1 || maxLineHeight < addLetter._position.y){
						maxLineHeight = addLetter._position.y;
					}
					break;
			}
		}
		
		// 完成了字符串的格式化，添加最后一行
		if(curLine._count > 0){
			curLine._rect.width += curLine._lastWidth;
			if(_extent.x < curLine._rect.width){
				_extent.x = curLine._rect.width;	// 将最大长度设置为当前行的长度
			}
			
			curLine._rect.height = Mathf.Max(curFont._height, maxLineHeight);	// 将当前行的高度设置为字体的最大高度
			_extent.y += curLine._rect.height;	// 高度增加
			_lineCount ++;	// 小于1行的，按照一行计算
		}
		// Cuts off Word nodes left over from a longer previous layout.
		curWord._next = null;
		
		// Thai-range offsets force a second pass. Every line is rebuilt from the last font height
		// plus offsetY. Spacing is added to every line except the last, and every pooled letter is
		// pushed down.
		if(offsetY != 0){
			_extent.Set(0f, 0f);
			for(int i = 0; i < _lineCount && i < _lines.Count; i ++){
				Line line = _lines[i];
				line._y = _extent.y;
				if(_extent.x < line._rect.width){
					_extent.x = line._rect.width;	// 将最大长度设置为当前行的长度
				}
				
				line._rect.height = Mathf.Max(curFont._height + offsetY, maxLineHeight);
				if(i != _lineCount - 1){
					line._rect.height += line._space;
				}
				_extent.y += line._rect.height;
				
				foreach(Letter letter in line._letters){
					letter._position.y += offsetY;
				}
			}
		}
	}
	/// <summary>
	/// The current line is index _lineCount. When it is the last one allowed, the string is cut at
	/// i and dots are appended. Decrementing i makes the loop resume at the first dot, and the
	/// returned true then stops all further breaks. For example, lineLimit 3 truncates while on the
	/// third line.
	/// </summary>
	bool EllipsisLine(ref int i, int lineLimit){
		if(lineLimit > 0 && _lineCount >= lineLimit - 1){
			_formed = _formed.Substring(0, i--) + "...";
			return true;
		}
		return false;
	}
	/// <summary>
	/// Closes the given line: it records that line's height and widens the extent, then takes the
	/// next pooled Line or appends a new one. The new line's _y is the height accumulated so far.
	/// </summary>
	Line BreakLine(Line line, float lineHeight, Align lineAlign, float lineSpace){
		if(_extent.x < line._rect.width){
			_extent.x = line._rect.width;	// 将最大长度设置为当前行的长度
		}
		line._rect.height = lineHeight;
		_extent.y += lineHeight;	// 高度增加
		
		Line newLine;
		if(_lines.Count > ++ _lineCount){
			newLine = _lines[_lineCount];
		}else{
			newLine = new Line();
			_lines.Add(newLine);
		}
		newLine._count = 0;
		newLine._align = lineAlign;
		newLine._space = lineSpace;
		newLine._y = _extent.y;
		newLine._rect.Set(0f, 0f, 0f, 0f);
		return newLine;
	}
	// 在更新时，获取字符的图形，绘制为网格，调整自己的x，y坐标
	public void Update(Patch.Clip clip, float lineWidth, TextAnchor pivot, List<PatchFont> fontTypes){	
		float left = 0f, right = 0f, top = 0f, bottom = 0f;;
		bool clipEnable = clip._enable;
		// Clip edges are converted into offsets from the patched transform's translation, which is
		// the same space the lines use.
		if(clipEnable){
			float x = _patched._transform.m03;	// x坐标
			float y = _patched._transform.m13;	// y坐标
			left = clip._rect.x - x;	// 横坐标,向左侧的长度
			right = clip._rect.xMax - x;	// 矩形最右侧的横坐标，计算长度
			top = clip._rect.y - y;	//显示区域的纵坐标
			bottom = clip._rect.yMax - y;	// 横坐标最下面的纵坐标
		}
		// Without a fixed width, the widest line sets the alignment width.
		if(lineWidth <= 0f){
			lineWidth = _extent.x;	// 字符串的拼接后的宽度
		}
		float extentWidth = lineWidth * Patch.PivotXs[(int)pivot];	// 定义宽度
		float extentHeight = _extent.y * Patch.PivotYs[(int)pivot];	// 长度
		
		Word lastWord = null;
		PatchFont lastFont = null;
		int i = 0;
		for(; i < _lineCount; i ++){
			Line line = _lines[i];
			line.AlignPivot(lineWidth, extentWidth);	// 定义显示区域的横坐标
			line.VAlignPivot(_valign, _extent.y, extentHeight);	// 定义显示区域的纵坐标
			int j;
			// A line is treated as invisible if it lies right of, left of, below or above the
			// clip. Its glyphs are released, and they are rebuilt when the line becomes visible
			// again.
			if(clipEnable && (line._rect.x >= right || line._rect.xMax < left || line._rect.y - line._rect.height >= bottom || line._rect.y < top)){ 
				// 当这行的显示区域不在范围内时，依次释放所有的字符的映射
				for(j = 0; j < line._count; j++){
					Letter letter = line._letters[j];
					if(letter._glyph != null){
						letter._glyph.Drop();
						letter._glyph = null;
						PatchFont.CharMap lastMapped = letter._lastMapped;	// 将字符的映射计数减一
						if(--lastMapped._count <= 0 && lastMapped._character == 0){
							lastMapped.Drop();
						}
						letter._lastMapped = null;
					}
				}
			}else{
				// 字符拼接，并设置字符属性
				for(j = 0; j < line._count; j ++){
					Letter letter = line._letters[j];
					
					// The font lookup changes only when the Word node changes, and it always
					// resolves to the master font.
					if(lastWord != letter._word){
						lastWord = letter._word;
						lastFont = PatchBehaviour._worker._fonts[lastWord._font];
						if(lastFont._master != null){
							lastFont = lastFont._master;
						}
					}
					
					PatchFont.CharMap charMap = letter._mapped;
					// A negative texture means the character has no atlas slot yet. Sorting
					// assigns one, which can change the CharMap's contents.
					if(charMap._texture < 0){
						lastFont.SortChar(charMap);	// 字符排序，会改变字符映射对象的字符
						// 注册字库
						if(!fontTypes.Contains(lastFont)){
							fontTypes.Add(lastFont);
						}
					}
					// A glyph whose mapping changed keeps its patch but releases its reference to
					// the old CharMap. In both cases the glyph is redrawn from the atlas and takes
					// a reference on the new mapping.
					if(letter._glyph == null || letter._lastMapped != charMap){	// 构建字符映射网格并绘制，如果还没映射字符，或这里时没映射的字符
						if(letter._glyph != null){	// 有绘制字符的才有字符映射
							letter._glyph.Uncache();	// 将字符解除缓存
							PatchFont.CharMap lastMapped = letter._lastMapped;	// 将字符的映射计数减一
							if(--lastMapped._count <= 0 && letter._lastMapped._character == 0){
								letter._lastMapped.Drop();	// 如果字符映射为0，删除字符引用
							}
						}else{	// 重新设置一个连接一个实例，将已有的字符绘制
							letter._glyph = Patch.Pick(_patched);
						}
						letter._glyph._clip = clip;
						letter._glyph._color = lastWord._color;	// 获取字符的样式那里的颜色
						letter._glyph.UpdateSize(Patch.GridCeil(letter._size.x), Patch.GridCeil(letter._size.y));
						letter._glyph.Update(lastFont._charAtlas, charMap._texture, charMap._offset.x, charMap._offset.y, charMap._width, charMap._height, Patch.Flip.None);
						charMap._count ++;
						letter._lastMapped = charMap;
					}else{
						letter._glyph._clip = clip;	// 设置字符的剪切范围
						letter._glyph.UpdateSize(Patch.GridCeil(letter._size.x), Patch.GridCeil(letter._size.y));	// 设置字符的大小
						// The flag stays true only while the glyph's colour is unchanged across
						// updates.
						letter._glyph._unchangedColors &= letter._glyph._color == lastWord._color;	// 如果字符没改变，与字符颜色一样
						letter._glyph._color = lastWord._color;	// 设置颜色
					}
					// x is negated and both coordinates are floored to the grid, relative to the
					// line's aligned rect.
					letter._glyph.UpdatePivot(Patch.GridFloor(- letter._position.x - line._rect.x), Patch.GridFloor(letter._position.y - line._rect.y));	// 设置位置
				}
			}
			// Pooled letters past _count belong to no current text. Their glyphs and mapping
			// references are released, then they are removed.
			if(j < line._letters.Count){	// 判断剩余的字符是否有误显示
				int temp = j;
				do{
					Letter letter = line._letters[j];
					if(letter._glyph != null){
						letter._glyph.Drop();	// 删除字符映射
						PatchFont.CharMap lastMapped = letter._lastMapped;	// 将字符的映射计数减一
						if(--lastMapped._count <= 0 && letter._lastMapped._character == 0){
							letter._lastMapped.Drop();	// 如果字符映射为0，删除字符引用
						}
					}
				}while(++j < line._letters.Count);
				line._letters.RemoveRange(temp, line._letters.Count - temp);	// 删除多余的一段
			}
		}
		if(i < _lines.Count){	// 删除剩余的字符
			if(i <= 0){
				_lines[0].Clear();
			}else{
				int temp = i;
				do{
					_lines[i].Clear();
				}while(++i < _lines.Count);
				_lines.RemoveRange(temp, _lines.Count - temp);
			}
		}
	}
}
