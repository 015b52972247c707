/*
 * Defines node classes that read SpreadsheetML worksheet elements (page breaks, phonetic and print
 * settings, inline strings, and cells with their values and formulas) straight from an XmlReader
 * into objects. Each CT_ class has an XmlReader constructor that sets the parent and then calls
 * GetElementData. That method stores recognised attributes and children in typed fields and hands
 * the rest to LearnAttribute or AppendDefaultNodeList. The cell class takes its position from its
 * row, may fold a short integer value into a number field, and answers value queries through
 * GetCellValue. Formula nodes reach up the parent chain to the sheet data and worksheet, so they
 * must sit under a cell, row, sheet data and worksheet before they parse or reload. SetElementData
 * overrides refresh derived attributes or formula text when a node is marked modified.
 */
using System;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// Keeps a list of break children sorted by internalId, together with the count and
    /// manualBreakCount attributes that SetElementData derives from that list.
    /// </summary>
    class CT_colBreaks:XlsxBase{
        /// <summary>
        /// When true, positions are checked against MaxRow and each new break spans MaxColumn; when
        /// false, the two limits swap.
        /// </summary>
        internal bool                    rowBreakMode;
        internal XlsxBaseAttr            count;
        internal XlsxBaseAttr            manualBreakCount;

        public CT_colBreaks() {
            this.Init();
        }

        public CT_colBreaks(XmlReader reader, XlsxBase parent) {
            this.Init();
            this.SetParent(parent);
            this.GetElementData(reader);
        }

        private void Init() {
            // The flag is set for every break list, whether it is created empty or read from XML.
            this.baseExtendFlags|=BASEFLAG_NoExportByCountZero;
        }

        /// <summary>
        /// Every attribute whose name matches a typed field is stored there, and any other
        /// attribute is passed to LearnAttribute. Each brk child goes through the child-array
        /// handler, and any other element goes to the default node list.
        /// </summary>
        internal override bool GetElementData(XmlReader reader) {
            this.SetOriginalNodeName(reader);
            if(reader.HasAttributes) {
                int     count=reader.AttributeCount;
                for(int i=0;i<count;i++) {
                    reader.MoveToAttribute(i);
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "count":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count,reader);
                        continue;
                    case "manualBreakCount":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref manualBreakCount,reader);
                        continue;
                    }
                    this.LearnAttribute(reader.Name,reader.Value);
                }
                // After MoveToAttribute the reader sits on an attribute, where IsEmptyElement is
                // false. Without this step an empty element would be taken to have content, and
                // the loop below would read past it.
                reader.MoveToElement();
            }
            if(reader.IsEmptyElement) {
                return(true);
            }
            // The first EndElement seen ends this element, so each child handled here must leave
            // the reader at that child's own end.
            while(reader.Read()) {
                if(reader.NodeType==XmlNodeType.EndElement)break;
                if(reader.NodeType==XmlNodeType.Element) {
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "brk":
                        GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_brk>(reader);
                        continue;
                    }
                    this.AppendDefaultNodeList(reader);
                }
            }
            return(true);
        }

        /// <summary>
        /// Runs only for a modified list. It rewrites count from the number of main children and
        /// copies that value into manualBreakCount, creating either attribute if it is missing. For
        /// example, three breaks give count="3" and manualBreakCount="3". An unmodified list keeps
        /// the values that were read.
        /// </summary>
        internal override bool SetElementData(XlsxXml xml, string namespaceURI) {
            if(this.modify) {
                if(this.count==null)this.count=new XlsxBaseAttr();
                this.count.value=this.GetMainChildCount().ToString();
                if(this.manualBreakCount==null)this.manualBreakCount=new XlsxBaseAttr();
                this.manualBreakCount.value=this.count.value;
            }
            return(true);
        }

        /// <summary>
        /// Adds the break at pos (deleteThisData false) or removes it (true), returning 0 on
        /// success or a no-op and a nonzero code otherwise. Both branches find breaks with
        /// BinarySearch and additions go through SortedAddChild, so the list must stay sorted by
        /// internalId.
        /// </summary>
        internal int SetBreak(int pos,bool deleteThisData) {
            int     count=this.GetMainChildCount();
            CT_brk      obj;
            int         n;
            if(deleteThisData) {
                if(pos<0)return(32);
                // In delete mode, pos 0 clears every break at once with no search. SetModify makes
                // the next SetElementData write count="0".
                if(pos==0) {
                    for(int i=0;i<count;i++) {
                        this.mainNodeList[i]=null;
                    }
                    this.mainNodeList.Clear();
                    this.SetModify();
                    return(0);
                }
                // A throwaway CT_brk carries only the key, and the search compares through
                // ChildCompare, so only internalId matters. A position not in the list returns 35
                // and leaves the list as it was.
                obj=new CT_brk();
                obj.internalId=pos;
                n=this.BinarySearch(obj,SearchMode.FindOnly,null);
                if(n<0)return(35);
                this.RemoveChild(n,1);
                return(0);
            }
            // The 1024 cap is checked before the position, so a full list returns 38 even for a
            // pos that would otherwise be ignored.
            if(count>=1024)return(38);
            // Positions below 1 give 0 with no change, while positions above the limit give 32.
            // For example, with rowBreakMode true, MaxRow+1 returns 32.
            if(pos<1)return(0);
            int max=this.rowBreakMode?XlsxShared.MaxRow:XlsxShared.MaxColumn;
            if(pos>max)return(32);
            obj=new CT_brk();
            obj.internalId=pos;
            n=this.BinarySearch(obj,SearchMode.FindOnly,null);
            if(n>=0) {     //There is already
                return(0);
            }
            // A new break gets id equal to pos, man="1", and max set to the other dimension's
            // limit, so a row break at 10 gets id="10" and max=MaxColumn. LearnAttribute then
            // registers the three attribute objects on the node by name.
            obj=new CT_brk();
            obj.id=new XlsxBaseAttr();
            obj.max=new XlsxBaseAttr();
            obj.man=new XlsxBaseAttr();
            obj.SetParent(this,"brk");
            obj.internalId=pos;
            obj.id.value=obj.internalId.ToString();
            obj.man.value="1";
            max=this.rowBreakMode?XlsxShared.MaxColumn:XlsxShared.MaxRow;
            obj.max.value=max.ToString();
            obj.LearnAttribute("id",null,obj.id);
            obj.LearnAttribute("max",null,obj.max);
            obj.LearnAttribute("man",null,obj.man);
            // SortedAddChild places the break by ChildCompare, which keeps the order BinarySearch
            // needs. SetModify then makes SetElementData recount.
            this.SortedAddChild(obj);
            SetModify();
            return(0);
        }

        /// <summary>
        /// Orders breaks by ascending internalId. For example, ids 5 and 12 give -7, so 5 sorts
        /// first, and equal ids give 0.
        /// </summary>
        internal override int ChildCompare(XlsxBase item1,XlsxBase item2) {
            CT_brk      obj1=(CT_brk)item1;
            CT_brk      obj2=(CT_brk)item2;
            return(obj1.internalId-obj2.internalId);
        }
    }

    /// <summary>
    /// Holds the alignment, fontId and type attributes of a phonetic-properties element.
    /// </summary>
    class CT_phoneticPr:XlsxBase{
        internal XlsxBaseAttr                   alignment;
        internal XlsxBaseAttr                   fontId;
        internal XlsxBaseAttr                   type;

        public CT_phoneticPr() {
        }

        public CT_phoneticPr(XmlReader reader, XlsxBase parent) {
            this.SetParent(parent);
            this.GetElementData(reader);
        }

        /// <summary>
        /// Only alignment, fontId and type land in fields. Other attributes and every child element
        /// are kept through LearnAttribute and AppendDefaultNodeList.
        /// </summary>
        internal override bool GetElementData(XmlReader reader) {
            this.SetOriginalNodeName(reader);
            if(reader.HasAttributes) {
                int     count=reader.AttributeCount;
                for(int i=0;i<count;i++) {
                    reader.MoveToAttribute(i);
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "alignment":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref alignment,reader);
                        continue;
                    case "fontId":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref fontId,reader);
                        continue;
                    case "type":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref type,reader);
                        continue;
                    }
                    this.LearnAttribute(reader.Name,reader.Value);
                }
                reader.MoveToElement();
            }
            if(reader.IsEmptyElement) {
                return(true);
            }
            while(reader.Read()) {
                if(reader.NodeType==XmlNodeType.EndElement)break;
                if(reader.NodeType==XmlNodeType.Element) {
                    string nodeName=reader.Name;
                    this.AppendDefaultNodeList(reader);
                }
            }
            return(true);
        }
    }

    /// <summary>
    /// Holds five print-option attributes; every child element goes to the default node list.
    /// </summary>
    class CT_printOptions:XlsxBase{
        internal XlsxBaseAttr                   gridLines;
        internal XlsxBaseAttr                   gridLinesSet;
        internal XlsxBaseAttr                   headings;
        internal XlsxBaseAttr                   horizontalCentered;
        internal XlsxBaseAttr                   verticalCentered;

        public CT_printOptions() {
        }

        public CT_printOptions(XmlReader reader, XlsxBase parent) {
            this.SetParent(parent);
            this.GetElementData(reader);
        }

        internal override bool GetElementData(XmlReader reader) {
            this.SetOriginalNodeName(reader);
            if(reader.HasAttributes) {
                int     count=reader.AttributeCount;
                for(int i=0;i<count;i++) {
                    reader.MoveToAttribute(i);
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "horizontalCentered":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref horizontalCentered,reader);
                        continue;
                    case "verticalCentered":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref verticalCentered,reader);
                        continue;
                    case "gridLines":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref gridLines,reader);
                        continue;
                    case "gridLinesSet":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref gridLinesSet,reader);
                        continue;
                    case "headings":
                        GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref headings,reader);
                        continue;
                    }
                    this.LearnAttribute(reader.Name,reader.Value);
                }
                reader.MoveToElement();
            }
            if(reader.IsEmptyElement) {
                return(true);
            }
            while(reader.Read()) {
                if(reader.NodeType==XmlNodeType.EndElement)break;
                if(reader.NodeType==XmlNodeType.Element) {
                    this.AppendDefaultNodeList(reader);
                }
            }
            return(true);
        }
    }

    /// <summary>
    /// Only the phoneticPr child gets a typed field. Every attribute and every other child is kept
    /// generically.
    /// </summary>
    class CT_is:XlsxBase{
        internal CT_phoneticPr               phoneticPr;

        public CT_is() {
        }

        public CT_is(XmlReader reader, XlsxBase parent) {
            this.SetParent(parent);
            this.GetElementData(reader);
        }

    	/// <summary>
    	/// The child reference is cleared only on the first explicit dispose, while the base
    	/// Dispose call runs in every case.
    	/// </summary>
    	protected override void Dispose(bool disposing) {
            if(!disposed) {
                if(disposing) {
                    this.phoneticPr=null;
                }
            }
		    base.Dispose(disposing);
	    }

        internal override bool GetElementData(XmlReader reader) {
            this.SetOriginalNodeName(reader);
            if(reader.HasAttributes) {
                int     count=reader.AttributeCount;
                for(int i=0;i<count;i++) {
                    reader.MoveToAttribute(i);
                    this.LearnAttribute(reader.Name,reader.Value);
                }
                reader.MoveToElement();
            }
            if(reader.IsEmptyElement) {
                return(true);
            }
            while(reader.Read()) {
                if(reader.NodeType==XmlNodeType.EndElement)break;
                if(reader.NodeType==XmlNodeType.Element) {
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "phoneticPr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_phoneticPr>(ref phoneticPr,reader);
                        continue;
                    }
                    this.AppendDefaultNodeList(reader);
                }
            }
            return(true);
        }
    }

    /// <summary>
    /// Keeps an element's attributes and its text content in nodeValue.
    /// </summary>
    class CT_v:XlsxBase{
        public CT_v() {
        }

        public CT_v(XmlReader reader,XlsxBase parent){
            this.SetParent(parent);
            this.GetElementData(reader);
        }

        internal override bool GetElementData(XmlReader reader) {
            this.SetOriginalNodeName(reader);
            if(reader.HasAttributes) {
                int     count=reader.AttributeCount;
                for(int i=0;i<count;i++) {
                    reader.MoveToAttribute(i);
                    this.LearnAttribute(reader.Name,reader.Value);
                }
                reader.MoveToElement();
            }
            if(reader.IsEmptyElement) {
                return(true);
            }
            // Only Text and SignificantWhitespace nodes are stored, and a later text node
            // overwrites an earlier one.
            while(reader.Read()) {
                if(reader.NodeType==XmlNodeType.EndElement)break;
                if(reader.NodeType==XmlNodeType.Text||reader.NodeType==XmlNodeType.SignificantWhitespace) {
                    this.nodeValue=reader.Value;
                }
            }
            return(true);
        }
    }

    /// <summary>
    /// Holds a formula's text in nodeValue, its t, ref and si attributes, the parsed shared-group
    /// index and range, and a FormulaCtrl that address and sheet-name changes go through.
    /// </summary>
    class CT_f:XlsxBase{
        internal XlsxBaseAttr                   t;
        internal XlsxBaseAttr                   si;
        internal XlsxBaseAttr                   reference;
        internal XlsxBaseAttr                   ca;
        internal XlsxBaseAttr                   ce;
        internal XlsxBaseAttr                   d;
        internal XlsxBaseAttr                   dt2D;
        internal XlsxBaseAttr                   dtr;
        internal XlsxBaseAttr                   fill;

        internal XlsxBaseAttr                   r1;
        internal XlsxBaseAttr                   r2;
        internal FormulaCtrl                    formulaCtrl=new FormulaCtrl();
        /// <summary>
        /// internalsi and rsx through rey start at -1 and are recomputed by SetSharedRef. An rsx of
        /// -1 means no usable ref range.
        /// </summary>
        internal int                            internalsi=-1;
        internal int                            rsx=-1;
        internal int                            rsy=-1;
        internal int                            rex=-1;
        internal int                            rey=-1;

        public CT_f() {
        }

        public CT_f(XmlReader reader, XlsxBase parent) {
            this.SetParent(parent);
            this.GetElementData(reader);
        }

        /// <summary>
        /// Only t, ref and si are captured into fields here; other attributes, ca among them, go to
        /// LearnAttribute.
        /// </summary>
        internal override bool GetElementData(XmlReader reader) {
            this.SetOriginalNodeName(reader);
            if(reader.HasAttributes) {
                int     count=reader.AttributeCount;
                for(int i=0;i<count;i++) {
                    reader.MoveToAttribute(i);
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "t":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref t,reader);
                        continue;
                    case "ref":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref reference,reader);
                        continue;
                    case "si":              //共有の参照
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref si,reader);
                        continue;
                    }
                    this.LearnAttribute(reader.Name,reader.Value);
                }
                reader.MoveToElement();
            }
            // SetSharedRef must run after the attribute loop because it reads si and ref. A
            // formula with both an index and a parsed range raises the sheet data's maxSharedIndex
            // to its index; for example, si="4" with ref="A1:A9" lifts a maxSharedIndex of 2 to 4.
            // The cast three parents up requires that nesting to be in place.
            this.SetSharedRef();
            if(this.internalsi>=0&&this.rsx>=0) {
                int     maxSharedIndex=((CT_sheetData)this.parent.parent.parent).maxSharedIndex;
                if(maxSharedIndex<this.internalsi) {
                    ((CT_sheetData)this.parent.parent.parent).maxSharedIndex=this.internalsi;
                }
            }
            if(reader.IsEmptyElement) {
                return(true);
            }
            while(reader.Read()) {
                if(reader.NodeType==XmlNodeType.EndElement)break;
                if(reader.NodeType==XmlNodeType.Text||reader.NodeType==XmlNodeType.SignificantWhitespace) {
                    this.nodeValue=reader.Value;
                }
            }
            return(true);
        }

        /// <summary>
        /// When the formula control is modified, its text is first written back into nodeValue and
        /// then re-analysed, so nodeValue and the control agree. Otherwise the text read from XML
        /// is left as it is.
        /// </summary>
        internal override bool SetElementData(XlsxXml xml, string namespaceURI) {
            if(this.formulaCtrl.isModify) {
                this.FlashString();
                this.LoadCtrlString();
            }
            return(true);
        }

        /// <summary>
        /// Recomputes the shared-formula fields from scratch: all five reset to -1, si is parsed
        /// into internalsi, and the range comes from ref through A1toXYW. A non-numeric si leaves
        /// 0, as int.TryParse does. A missing or unparsable ref forces rsx back to -1, which is
        /// what GetElementData tests to tell a formula with a range from one that only names a
        /// group.
        /// </summary>
        internal void SetSharedRef() {
            int     tempsx,tempsy;
            this.internalsi=(this.rsx=this.rsy=this.rex=this.rey=-1);
            if(XlsxBaseAttr.IsValid(this.si)) {
                tempsx=0;
                tempsy=0;
                int.TryParse(this.si.value,out this.internalsi);
                if(!XlsxBaseAttr.IsValid(this.reference)||!XlsxShared.A1toXYW(this.reference.value,ref this.rsx,ref this.rsy,ref this.rex,ref this.rey,ref tempsx,ref tempsy)) {
                    this.rsx=-1;
                }
            }
        }

        /// <summary>
        /// Parses nodeValue against the worksheet's xlsxSheetData. Because of the cast four parents
        /// up, the formula must already be attached beneath a CT_worksheet.
        /// </summary>
        internal void LoadCtrlString() {
            this.formulaCtrl.AnalysString(nodeValue,((CT_worksheet)this.parent.parent.parent.parent).xlsxSheetData,null);
        }

        /// <summary>
        /// nodeValue is passed by reference so the control can replace it with its current text.
        /// </summary>
        internal void FlashString() {
            this.formulaCtrl.FlashString(ref this.nodeValue);
        }
        
        /// <summary>
        /// Both methods pass straight through to formulaCtrl and do not touch nodeValue themselves.
        /// </summary>
        internal bool ChangeCtrlAddress(int targetSheetId,int baseX,int baseY,int deleteXCount,int deleteYCount,int moveXCount,int moveYCount,bool absoluteChange,bool isChangeRefSheet) {
            return(this.formulaCtrl.ChangeCtrlAddress(targetSheetId,baseX,baseY,deleteXCount,deleteYCount,moveXCount,moveYCount,absoluteChange,isChangeRefSheet));
        }
        internal bool ChangeSheetName(int targetSheetId) {
            return(this.formulaCtrl.ChangeSheetName(targetSheetId));
        }
    }

    /// <summary>
    /// Represents a cell with its r, s and t attributes and its optional v and f children. It also
    /// holds the parsed position rx/ry, internals parsed from s, and a compact form in which vMode
    /// 1 means the value is held in vValue rather than in a v child.
    /// </summary>
    class CT_c:XlsxBase{
        internal XlsxBaseAttr            r;
        internal XlsxBaseAttr            s;
        internal XlsxBaseAttr            t;
        internal CT_v                    v;
        internal CT_f                    f;

        internal int             ry;
        internal int             rx;
        internal int             internals;

        internal byte            vMode;
        internal int             vValue;
        internal string          vStr="";

        public CT_c() {
        }

        public CT_c(XmlReader reader, XlsxBase parent) {
            this.SetParent(parent);
            this.GetElementData(reader);
        }

    	protected override void Dispose(bool disposing) {
            if(!disposed) {
                if(disposing) {
                    this.v=null;
                    this.f=null;
                }
            }
		    base.Dispose(disposing);
	    }

        internal override bool GetElementData(XmlReader reader) {
            this.SetOriginalNodeName(reader);
            if(reader.HasAttributes) {
                int     count=reader.AttributeCount;
                for(int i=0;i<count;i++) {
                    reader.MoveToAttribute(i);
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "r":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref r,reader);
                        continue;
                    case "s":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref s,reader);
                        continue;
                    case "t":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref t,reader);
                        continue;
                    }
                    this.LearnAttribute(reader.Name,reader.Value);
                }
                reader.MoveToElement();
            }
            // tempt is 0 without t, 1 when t starts with 's' (so both "s" and "str"), and 2
            // otherwise. Only 0 and 1 allow the compaction below.
            int     tempt=0;
            if(XlsxBaseAttr.IsValid(this.t)) {
                if(this.t.value[0]=='s') {
                    tempt=1;
                }else {
                    tempt=2;
                }
            }
            // With r present, the parsed column is recorded as the row's defrx. Without r, the
            // cell takes the row's ry and the column after the previous cell, and the += also
            // advances defrx, so a run of cells without r counts up one column at a time.
            if(XlsxBaseAttr.IsValid(this.r)) {
                int     tempa=0;
                XlsxShared.A1toXY(this.r.value,ref this.rx,ref this.ry,ref tempa);
                ((CT_row)this.parent).defrx=this.rx;
            }else {
                this.ry=((CT_row)this.parent).ry;
                this.rx=((CT_row)this.parent).defrx+=1;
            }
            // -1 marks a cell with no valid s attribute.
            this.internals=XlsxBaseAttr.IsValid(this.s)?int.Parse(this.s.value):-1;

            if(reader.IsEmptyElement) {
                return(true);
            }
            while(reader.Read()) {
                if(reader.NodeType==XmlNodeType.EndElement)break;
                if(reader.NodeType==XmlNodeType.Element) {
                    string nodeName=reader.Name;
                    switch(nodeName) {
                    case "v":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_v>(ref v,reader);
                        continue;
                    case "f":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_f>(ref f,reader);
                        continue;
                    }
                    this.AppendDefaultNodeList(reader);
                }
            }
            // When v is the only child and its text is under 9 characters with no '.' or 'E', the
            // value moves into vValue with vMode 1 and the v node is dropped. For example, "42"
            // becomes vValue 42, while "3.5", "1E5" and the 9-character "123456789" stay as v.
            if(tempt<=1&&this.childNodeList.Count==1) {
                if(this.v!=null&&this.v.nodeValue!=null) {
                    int         vl;
                    vl=this.v.nodeValue.Length;
                    if(vl<9&&!this.v.nodeValue.Contains(".")&&!this.v.nodeValue.Contains("E")) {
                        this.vMode=1;
                        // If the text is not an integer, int.TryParse leaves vValue at 0, and the
                        // v node is still dropped.
                        int.TryParse(this.v.nodeValue,out this.vValue);
                        this.childNodeList.Clear();
                        this.v=null;
                    }
                }
            }
            return(true);
        }

        /// <summary>
        /// Copies another cell into this one. After base.Copy, each child entry's customClass is
        /// replaced by a new v or f object built from the current one. The copy must already have
        /// its parent chain, because LoadCtrlString walks up to the worksheet.
        /// </summary>
        internal void Copy(CT_c cell) {
            base.Copy(cell);
            for(int i=0;i<this.childNodeList.Count;i++) {
                XlsxBase    obj=this.childNodeList[i];
                XlsxBase    obj2=obj.customClass;
                if(obj2.nodeName!=null&&String.Compare(obj2.nodeName,"v")==0) {
                    XlsxBase            newobj=this.CreateValue(false);
                    newobj.nodeValue=obj2.nodeValue;
                    obj.customClass=newobj;
                } else if(obj2.nodeName!=null&&String.Compare(obj2.nodeName,"f")==0) {
                    CT_f            newobj=this.CreateFunc(false);
                    CT_f            oldobj=(CT_f)obj2;
                    for(int n=0;n<oldobj.attributeList.Count;n++) {
                        XlsxBaseAttr     oldobj2=oldobj.attributeList[n];
                        if(String.Compare(oldobj2.name,"t")==0) {
                            newobj.t=new XlsxBaseAttr();
                            newobj.t.name=oldobj2.name;
                            newobj.t.value=oldobj2.value;
                            newobj.LearnAttribute(oldobj2.name,null,newobj.t,true);
                        }else if(String.Compare(oldobj2.name,"ref")==0) {
                            newobj.reference=new XlsxBaseAttr();
                            newobj.reference.name=oldobj2.name;
                            newobj.reference.value=oldobj2.value;
                            newobj.LearnAttribute(oldobj2.name,null,newobj.reference,true);
                        }else if(String.Compare(oldobj2.name,"si")==0) {
                            newobj.si=new XlsxBaseAttr();
                            newobj.si.name=oldobj2.name;
                            newobj.si.value=oldobj2.value;
                            newobj.LearnAttribute(oldobj2.name,null,newobj.si,true);
                        }else {
                            newobj.LearnAttribute(oldobj2.name,oldobj2.value);
                        }
                    }
                    // A modified source formula is flushed and reloaded first, so the text copied
                    // is its current form rather than the text read from XML.
                    if(oldobj.formulaCtrl.isModify) {
                        oldobj.formulaCtrl.FlashString(ref oldobj.nodeValue);
                        oldobj.LoadCtrlString();
                    }
                    // The new formula parses that text with its own FormulaCtrl, and its
                    // shared-group fields are recomputed from the copied si and ref.
                    newobj.nodeValue=oldobj.nodeValue;
                    newobj.LoadCtrlString();
                    newobj.SetSharedRef();
                    obj.customClass=newobj;
                }
            }
            // These assignments come after the child loop because CreateValue zeroes vMode and
            // vValue; copying them here restores a compacted value.
            this.rx=cell.rx;
            this.ry=cell.ry;
            this.internals=cell.internals;
            // r is always replaced with a new attribute, and it stays empty when the source cell
            // has no r.
            this.r=new XlsxBaseAttr();
            if(cell.r!=null) {
                this.r.name=cell.r.name;
                this.r.value=cell.r.value;
            }
            this.vMode=cell.vMode;
            this.vValue=cell.vValue;
            // t and s are copied only when the source holds valid values; otherwise this cell's t
            // and s fields are not changed here.
            if(XlsxBaseAttr.IsValid(cell.t)) {
                this.t=new XlsxBaseAttr();
                this.t.name=cell.t.name;
                this.t.value=cell.t.value;
                this.LearnAttribute("t",null,this.t,true);
            }
            if(XlsxBaseAttr.IsValid(cell.s)) {
                this.s=new XlsxBaseAttr();
                this.s.name=cell.s.name;
                this.s.value=cell.s.value;
                this.LearnAttribute("s",null,this.s,true);
            }
        }

        /// <summary>
        /// Leaves the compact form by zeroing vMode and vValue, then creates a v child and stores
        /// it in v. With appendDefaultList true, the child is also added to the node list and the
        /// cell is marked modified. Copy passes false because it places the node itself through
        /// customClass.
        /// </summary>
        internal CT_v CreateValue(bool appendDefaultList) {
            this.vMode=0;
            this.vValue=0;
            CT_v     val=new CT_v();
            val.SetParent(this,"v");
            this.v=val;
            if(appendDefaultList) {
                this.AppendDefaultNodeList(null,val);
                this.SetModify();
            }
            return(val);
        }

        /// <summary>
        /// Works like CreateValue but creates an f child and leaves vMode and vValue as they are.
        /// </summary>
        internal CT_f CreateFunc(bool appendDefaultList) {
            CT_f     func=new CT_f();
            func.SetParent(this,"f");
            this.f=func;
            if(appendDefaultList) {
                this.AppendDefaultNodeList(null,func);
                this.SetModify();
            }
            return(func);
        }

        /// <summary>
        /// Fills cellValue from this cell and returns false only when cellValue is null. xfno
        /// always receives internals, which is -1 when there is no s.
        /// </summary>
        internal bool GetCellValue(ref XlsxCellValue cellValue) {
            if(cellValue==null) {
                return(false);
            }
            cellValue.xfno=this.internals;
            // A compacted cell is returned as a Long straight from vValue; for a shared-string cell
            // that is its string index. A cell with another valid t attribute falls through to the
            // text path below, where v is null, so the value is read as empty.
            if(this.vMode!=0&&(!XlsxBaseAttr.IsValid(this.t)||this.t.value=="s")) {
                cellValue.valueType=XlsxCellValueType.Long;
                cellValue.lVal=this.vValue;
                return(true);
            }
            // A missing v or a null value reads as an empty string. An empty value yields XFNO
            // with empty text and returns at once unless a formula exists; with a formula, the
            // method goes on so the formula text is reported.
            string      nodeValue="";
            int         length;
            if(v!=null&&v.nodeValue!=null) {
                nodeValue=this.v.nodeValue;
            }
            length=nodeValue.Length;
            if(length<=0) {
                cellValue.valueType=XlsxCellValueType.XFNO;
                cellValue.s="";
                cellValue.strVal="";
                if(this.f==null) {
                    return(true);
                }
            }
            // For these t values, s receives the formula text, or an empty string when the cell
            // has no f. "str" and "e" return the value in strVal as FormulaS, "b" parses into
            // lVal, and "inlineStr" and "d" return the value in s. Any other t falls through to
            // the paths below.
            if(XlsxBaseAttr.IsValid(this.t)) {
                switch(this.t.value) {
                case "str":
                    cellValue.valueType=XlsxCellValueType.FormulaS;
                    cellValue.s=(this.f==null?"":this.f.nodeValue);
                    cellValue.strVal=nodeValue;
                    return(true);
                case "e":
                    cellValue.valueType=XlsxCellValueType.FormulaS;
                    cellValue.s=(this.f==null?"":this.f.nodeValue);
                    cellValue.strVal=nodeValue;
                    return(true);
                case "b":
                    cellValue.valueType=XlsxCellValueType.Long;
                    cellValue.s=(this.f==null?"":this.f.nodeValue);
                    int.TryParse(nodeValue,out cellValue.lVal);
                    cellValue.strVal="";
                    return(true);
                case "inlineStr":
                    cellValue.valueType=XlsxCellValueType.String;
                    cellValue.s=nodeValue;
                    cellValue.strVal="";
                    return(true);
                case "d":
                    cellValue.valueType=XlsxCellValueType.DateString;
                    cellValue.s=nodeValue;
                    cellValue.strVal="";
                    return(true);
                default:
                    break;
                }
            } 
            // Without one of the listed t values, a formula cell reports its result as a Double,
            // which is 0 when the text is not a number.
            if(this.f!=null&&this.f.nodeValue!=null) {
                cellValue.s=this.f.nodeValue;
                cellValue.valueType=XlsxCellValueType.Double;
                double.TryParse(nodeValue,out cellValue.dblVal);
                return(true);
            }
            // A value with more than 9 characters, or one containing '.' or 'E', parses as a
            // Double; anything else parses as a Long. For example, "1.5" and "1234567890" give
            // Double, while "123456789" gives Long.
            cellValue.s="";
            cellValue.strVal=nodeValue;
            if(length>9||nodeValue.Contains(".")||nodeValue.Contains("E")) {
                cellValue.valueType=XlsxCellValueType.Double;
                double.TryParse(nodeValue,out cellValue.dblVal);
            }else {
                cellValue.valueType=XlsxCellValueType.Long;
                int.TryParse(nodeValue,out cellValue.lVal);
            }
            return(true);
        }

        internal void DeleteV() {
            base.DELETE_DEFAULT_NODE_TAG<CT_v>(this.v,"v");
        }
    }

    /// <summary>
    /// Holds bare fields, with only a parameterless constructor and no XML handling of its own.
    /// </summary>
    class CS_c:XlsxBase {
        internal byte             t;
        internal int              ry;
        internal short            rx;
        internal int              v;
        internal string           s;

        public CS_c() {
        }
    }

}
