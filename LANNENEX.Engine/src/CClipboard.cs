/*
 * Copies diagram content to and from an XML clipboard string. Serialize gathers the model elements
 * behind the chosen draws and writes them under a clipboard root tagged with the source model's
 * identifier. Deserialize first pastes the clipboard into a throwaway model. Depending on the
 * paste style and on whether the content came from this same model, it then asks the caller to
 * choose a style by throwing, renames colliding items and re-serializes, or keeps only draws whose
 * elements already exist. The resulting XML is finally pasted into the real model and diagram,
 * with pasted draws selected and nudged off exact overlaps.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace LANNENEX.Engine
{
	
	public class CClipboard
	{
        /// <summary>
        /// Thrown by a default paste from the same model when some draws could be added without
        /// copying their elements. The caller is expected to repeat Deserialize with PASTE_SHALLOW
        /// or PASTE_DUPLICATE.
        /// </summary>
        public class CClipboardPasteStyleException : Exception
        {
            public List<CDraw> PossibleToShallowCopy { get { return _possibleShallow; } }

            protected List<CDraw> _possibleShallow = new List<CDraw>();

            public CClipboardPasteStyleException(List<CDraw> possibleShallow)
                : base("User must select to paste shallow or to duplicate.")
            {
                _possibleShallow = possibleShallow;
            }

            protected CClipboardPasteStyleException() { }
        }

        /// <summary>
        /// Thrown by a default paste from the same model when no draw qualifies for a shallow
        /// paste. This happens either because every drawn element is already shown in the target
        /// diagram or because some copied element is missing from the model.
        /// </summary>
        public class CClipboardNoShallowException : Exception
        {
            public CClipboardNoShallowException()
                : base("This is a warning exception sent if shallow copying would copy nothing")
            { }
        }

        /// <summary>
        /// PASTE_DEFAULT lets Deserialize decide. PASTE_DUPLICATE copies elements under
        /// collision-free names. PASTE_SHALLOW only adds draws for elements the model already
        /// holds.
        /// </summary>
        public enum EPasteStyle
        {
            PASTE_DEFAULT,
            PASTE_DUPLICATE,
            PASTE_SHALLOW
        }

        public string Serialize(CModel model, CDiagram diagram)
        {
            return Serialize(model, diagram.DrawElements);
        }

        /// <summary>
        /// Each draw adds the model elements it needs to copyElements through ToCopy, and every
        /// collected element is then written in list order.
        /// </summary>
        public string Serialize(CModel model, List<CDraw> copyDraws)
        {
            List<CModelElement> copyElements = new List<CModelElement>();
            foreach (CDraw draw in copyDraws)
            {
                draw.ToCopy(model, copyElements);
            }

            StringWriter strWriter = new StringWriter();
            CXmlWriter xmlWriter = new CXmlWriter(strWriter);
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("lannenex", "clipboard", m_nsURI);
            // The source attribute carries the model's Guid. Deserialize compares it with the
            // target model to tell a paste within the same model from one across models.
            xmlWriter.WriteAttributeString("lannenex", "source", m_nsURI, model.ModelInfo.Guid);
            // Writing elements can clear their dirty flags, as CCall.ToXML does. The model's
            // earlier dirty state is therefore captured here and restored with Touch afterwards.
            bool wasDirty = model.IsDirty();
            foreach (CModelElement modelElement in copyElements)
            {
                modelElement.ToXML(xmlWriter);
            }
            if (wasDirty)
            {
                model.Touch();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();

            return strWriter.ToString();
        }

        const string m_nsURI = "http://www.modeler.example/ns/lannenex/";

        /// <summary>
        /// Callers using PASTE_DEFAULT must be ready to catch CClipboardPasteStyleException or
        /// CClipboardNoShallowException when the content came from the same model, and then call
        /// again with an explicit style.
        /// </summary>
        public void Deserialize(CModel model, CDiagram diagram, string xml, CClipboard.EPasteStyle pasteStyle)
        {
            XmlDocument tempXML = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the pasted text are not
            // fetched.
            tempXML.XmlResolver = null;
            tempXML.LoadXml(xml);
			if (tempXML.DocumentElement == null || tempXML.DocumentElement.Name != "lannenex:clipboard")
			{
				throw new Exception("Unsupported clipboard content");
			}
            XmlAttribute sourceAttr = tempXML.DocumentElement.Attributes["lannenex:source"];
            // A missing source attribute counts as a paste from another model.
            bool isShallowCopy = sourceAttr != null && sourceAttr.Value == model.ModelInfo.Guid;
            // FirstChild may be a non-element node; PasteElements skips those while walking the
            // siblings.
            XmlNode tempNode = tempXML.DocumentElement.FirstChild;        

            //Duplicate copy test
            CEngine duplicateCopyEngine = new CEngine();
            // The clipboard is first pasted as duplicates into a fresh model. This makes the
            // elements available as objects that can be inspected and renamed without touching the
            // real model, and they cannot collide with existing content there.
            CModel duplicateCopyModel = duplicateCopyEngine.NewModel("Temporary Paste Model", "temp");
            duplicateCopyModel.TakeSnapshot();
            CDiagram duplicateCopyDrawing = new CDiagram("Target Diagram");
            duplicateCopyModel.Presentation.Diagrams.Add(duplicateCopyDrawing);
            List<CModelElement> newTmpElements = PasteElements(duplicateCopyModel, duplicateCopyDrawing, EPasteStyle.PASTE_DUPLICATE, tempNode);

            // Serialize the model with new names (with collision names) for real paste
            switch (pasteStyle)
            {
                case EPasteStyle.PASTE_DEFAULT:
                    if (isShallowCopy)
                    {
                        List<CDraw> shallowable = PossibleToShallowCopy(model, diagram, newTmpElements);
                        if(shallowable.Count > 0)
                        { 
                            throw new CClipboardPasteStyleException(shallowable);
                        }
                        throw new CClipboardNoShallowException();
                    }
                    // A cross-model default paste behaves like a duplicate: names already taken in
                    // the target are replaced in the temporary model before re-serializing.
                    tempXML.LoadXml(SerializeNoCollisions(model, newTmpElements, duplicateCopyModel));
                    break;
                case EPasteStyle.PASTE_DUPLICATE:
                    tempXML.LoadXml(SerializeNoCollisions(model, newTmpElements, duplicateCopyModel));
                    break;
                case EPasteStyle.PASTE_SHALLOW:
                    // Only draws whose elements already exist in the target model are serialized.
                    // If none qualify, the clipboard root is empty, so nothing is pasted, though
                    // existing draws are still deselected.
                    tempXML.LoadXml(Serialize(model, PossibleToShallowCopy(model, diagram, newTmpElements)));
                    break;
                default:
                    throw new Exception("Unknown paste operation!");
            }
            if (tempXML.DocumentElement == null || tempXML.DocumentElement.Name != "lannenex:clipboard")
            {
                throw new Exception("Failed to paste clipboard content!");
            }

            // The real paste uses the caller's style. Under PASTE_DEFAULT and PASTE_SHALLOW any
            // element that still collides is skipped, while PASTE_DUPLICATE throws on a collision.
            PasteElements(model, diagram, pasteStyle, tempXML.DocumentElement.FirstChild);
        }

        /// <summary>
        /// Walks node and all its following siblings, rebuilds each element from XML, adds it to
        /// the model or diagram, and returns what was actually added. Non-element nodes are
        /// skipped. An unknown element name throws, leaving the elements pasted before it in place.
        /// </summary>
        protected List<CModelElement> PasteElements(CModel model, CDiagram diagram, CClipboard.EPasteStyle pasteStyle, XmlNode node)
        {
			List<CModelElement> pastedElements = new List<CModelElement>();

            // Deselect all elements
            foreach (CDraw draw in diagram.DrawElements)
            {
                draw.Selected = false;
            }

            List<CNewIndex> indexes = new List<CNewIndex>();
            CXmlReader reader = new CXmlReader();
            for (; node != null; node = node.NextSibling)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    switch (node.LocalName)
                    {
                        case "drawEntity":
                            {
                                // Each draw is built with the naming style for its kind. It is
                                // skipped when the diagram already shows the same element, and the
                                // view, interface and text cases below follow the same rule.
                                CDrawEntity drawEntity = new CDrawEntity(model.Naming.Style.Entity);
                                drawEntity.FromXML(reader, node);
                                drawEntity.Touch();
                                if (diagram.DrawElements.Find(new CModelFinder(drawEntity.EntityName).FindDrawByEntity) == null)
                                {
                                    AddToDrawing(diagram, pastedElements, drawEntity);
                                }
                                break;
                            }
                        case "drawView":
                            {
                                CDrawView drawView = new CDrawView(model.Naming.Style.View);
                                drawView.FromXML(reader, node);
                                drawView.Touch();
                                if (diagram.DrawElements.Find(new CModelFinder(drawView.ViewName).FindDrawByView) == null)
                                {
                                    AddToDrawing(diagram, pastedElements, drawView);
                                }
                                break;
                            }
                        case "drawInterface":
                            {
                                CDrawInterface drawInterface = new CDrawInterface(model.Naming.Style.Interface);
                                drawInterface.FromXML(reader, node);
                                drawInterface.Touch();
                                if (diagram.DrawElements.Find(new CModelFinder(drawInterface.InterfaceName).FindDrawByInterface) == null)
                                {
                                    AddToDrawing(diagram, pastedElements, drawInterface);
                                }
                                break;
                            }
                        case "drawText":
                            {
                                CDrawText drawText = new CDrawText(model.Naming.Style.Text);
                                drawText.FromXML(reader, node);
                                drawText.Touch();
                                if (diagram.DrawElements.Find(new CModelFinder(drawText.TextRef).FindDrawByText) == null)
                                {
                                    AddToDrawing(diagram, pastedElements, drawText);
                                }
                                break;
                            }
                        case "interface":
                            {
                                CInterface inter = new CInterface();
                                inter.FromXML(reader, node);
                                inter.Touch();
                                CInterface otherInter = model.Publish.Interfaces.Find(new CModelFinder(inter.Name).FindInterface);
                                if (ShouldPasteElement(pasteStyle, otherInter, "Interface '" + inter.Name + "' already exists in model!"))
                                {
                                    pastedElements.Add(inter);		// Add pasted element
                                    model.Publish.Interfaces.Add(inter);
                                }
                                break;
                            }
                        case "view":
                            {
                                CView view = new CView();
                                view.FromXML(reader, node);
                                view.Touch();
                                CView otherView = model.Publish.Views.Find(new CModelFinder(view.Name).FindView);
                                if (ShouldPasteElement(pasteStyle, otherView, "View '" + view.Name + "' already exists in model!"))
                                {
                                    pastedElements.Add(view);		// Add pasted element
                                    model.Publish.Views.Add(view);
                                }
                                break;
                            }
                        case "text":
                            {
                                CText text = new CText();
                                text.FromXML(reader, node);
                                text.Touch();
                                CText otherText = model.Documentation.Texts.Find(new CModelFinder(text.TextID).FindText);
                                if (ShouldPasteElement(pasteStyle, otherText, "Text '" + text.TextID + "' already exists in model!"))
                                {
                                    pastedElements.Add(text);		// Add pasted element
                                    model.Documentation.Texts.Add(text);
                                }
                                break;
                            }
                        case "relation":
                            {
                                CRelation relation = new CRelation();
                                relation.FromXML(reader, node);
                                relation.Touch();
                                CRelation otherRelation = model.Snapshot.Relations.Find(new CModelFinder(relation.Name).FindRelation);
                                if (ShouldPasteElement(pasteStyle, otherRelation, "Relation '" + relation.Name + "' already exists in model!"))
                                {
                                    CNewRelation newRelation = new CNewRelation();
                                    newRelation.Relation = relation;
                                    // Relations and entities go through change objects rather than
                                    // being added directly. The list therefore receives the
                                    // instance found in the snapshot after the change, not the
                                    // parsed object.
                                    model.AddChange(newRelation);
                                    pastedElements.Add(model.Snapshot.Relations.Find(new CModelFinder(relation.Name).FindRelation)); //Add pasted element
                                }
                                break;
                            }
                        case "entity":
                            {
                                CEntity theEntity = new CEntity();
                                theEntity.FromXML(reader, node);
                                theEntity.Touch();
                                CEntity entity = model.Snapshot.Entities.Find(new CModelFinder(theEntity.Name).FindEntity);
                                if (ShouldPasteElement(pasteStyle, entity, "Entity '" + theEntity.Name + "' already exists in model!"))
                                {
                                    // Do not change the entity with indexes since that will cause problems with other diagrams in this model.
                                    theEntity.Indexes.ForEach(delegate(CIndex index)
                                    {
                                        // Each index is wrapped in its own entity with the same
                                        // name, so validity below is judged one index at a time
                                        // and an invalid index drops only itself.
                                        CEntity theIndexEntity = new CEntity(theEntity.Name);
                                        theIndexEntity.Indexes.Add(index);
                                        indexes.Add(new CNewIndex { Entity = theIndexEntity });
                                    });
                                    theEntity.Indexes.Clear();
                                    CNewEntity newEntity = new CNewEntity();
                                    newEntity.Entity = theEntity;
                                    model.AddChange(newEntity);
                                    pastedElements.Add(model.Snapshot.Entities.Find(new CModelFinder(theEntity.Name).FindEntity)); //Add pasted element
                                }
                                break;
                            }
                        default:
                            {
                                throw new Exception("Unexpected copy element '" + node.LocalName + "'!");
                            }
                    }
                }
            }

            // Index changes run after every clipboard node has been processed. Their validity
            // checks therefore run against the model with all pasted entities and relations
            // already added.
            indexes.ForEach(delegate(CNewIndex newIndex)
            {
                if (newIndex.Entity.Indexes.TrueForAll(delegate(CIndex index) { return index.IsValid(model, newIndex.Entity.Name); }))
                {
                    model.AddChange(newIndex);
                }
            });
			return pastedElements;
		}

        /// <summary>
        /// With no collision, an element is pasted in any style. With a collision, PASTE_DUPLICATE
        /// throws errMsg and every other style quietly skips the element.
        /// </summary>
        protected bool ShouldPasteElement(EPasteStyle pasteStyle, CModelElement collision, string errMsg)
        {
            bool retVal = pasteStyle == EPasteStyle.PASTE_DUPLICATE || collision == null;
            if (pasteStyle == EPasteStyle.PASTE_DUPLICATE && collision != null)
            {
                throw new Exception(errMsg);
            }
            return retVal;
        }

        /// <summary>
        /// Renames are applied in the temporary model using names chosen by the target model, and
        /// afterwards only the draws are serialized. Serialize makes each draw collect its elements
        /// again, so the renamed elements go into the new XML.
        /// </summary>
        protected string SerializeNoCollisions(CModel model, List<CModelElement> newTmpElements, CModel tmpModel)
        {
            List<CDraw> copyDraws = new List<CDraw>();
            foreach (CModelElement _me in newTmpElements)
            {
                if (_me is CDraw)
                {
                    copyDraws.Add(_me as CDraw);
                }
                else if (_me is CInterface)
                {
                    string tmpName = model.Publish.NewInterfaceName((_me as CInterface).Name);
                    if (tmpName != (_me as CInterface).Name)
                    {
                        tmpModel.Publish.RenameInterface(tmpModel, _me as CInterface, tmpName);
                    }
                }
                else if (_me is CView)
                {
                    string tmpName = model.Publish.NewViewName((_me as CView).Name);
                    if (tmpName != (_me as CView).Name)
                    {
                        tmpModel.Publish.RenameView(tmpModel, _me as CView, tmpName);
                    }
                }
                else if (_me is CText)
                {
                    // Texts are identified by ID rather than by name, so a text whose ID is
                    // already used in the target gets a newly assigned ID.
                    if (model.Documentation.Texts.FindAll(new CModelFinder((_me as CText).TextID).FindText).Count > 0)
                    {
                        (_me as CText).ReassignID(tmpModel);
                    }
                }
                else if (_me is CRelation)
                {
                    string tmpName = model.Snapshot.NewRelationName((_me as CRelation), (_me as CRelation).Name);
                    if (tmpName != (_me as CRelation).Name)
                    {
                        CRenameRelation renRelation = new CRenameRelation();
                        renRelation.RelationName = (_me as CRelation).Name;
                        renRelation.NewRelationName = tmpName;
                        tmpModel.AddChange(renRelation);
                    }
                }
                else if (_me is CEntity)
                {
                    string tmpName = model.Snapshot.NewEntityName((_me as CEntity).Name);
                    if (tmpName != (_me as CEntity).Name)
                    {
                        CRenameEntity renEntity = new CRenameEntity();
                        renEntity.EntityName = (_me as CEntity).Name;
                        renEntity.NewEntityName = tmpName;
                        tmpModel.AddChange(renEntity);
                    }
                }
            }

            return this.Serialize(tmpModel, copyDraws);
        }

        /// <summary>
        /// Returns the draws whose element is not yet drawn in the target diagram, but only if
        /// every non-draw element already exists in the target model. One missing element empties
        /// the result and stops the scan. Example: with entity E and its draw, where the model
        /// holds E but the diagram does not draw it, the result is [draw of E]. If the model lacks
        /// E, the result is empty.
        /// </summary>
        protected List<CDraw> PossibleToShallowCopy(CModel model, CDiagram diagram, List<CModelElement> newTmpElements)
        {
            List<CDraw> copyable = new List<CDraw>();
            foreach (CModelElement element in newTmpElements)
            {
                // A draw whose element is already shown in the diagram is left out of the result.
                if (element is CDraw)
                {
                    if ((element is CDrawEntity && diagram.DrawElements.Find(new CModelFinder((element as CDrawEntity).EntityName).FindDrawByEntity) == null) ||
                        (element is CDrawView && diagram.DrawElements.Find(new CModelFinder((element as CDrawView).ViewName).FindDrawByView) == null) ||
                        (element is CDrawInterface && diagram.DrawElements.Find(new CModelFinder((element as CDrawInterface).InterfaceName).FindDrawByInterface) == null) ||
                        (element is CDrawText && diagram.DrawElements.Find(new CModelFinder((element as CDrawText).TextRef).FindDrawByText) == null))
                    {
                        copyable.Add(element as CDraw);
                        continue;
                    }
                }
                if ((element is CInterface && model.Publish.Interfaces.Find(new CModelFinder((element as CInterface).Name).FindInterface) == null) ||
                    (element is CView && model.Publish.Views.Find(new CModelFinder((element as CView).Name).FindView) == null) ||
                    (element is CText && model.Documentation.Texts.Find(new CModelFinder((element as CText).TextID).FindText) == null) ||
                    (element is CRelation && model.Snapshot.Relations.Find(new CModelFinder((element as CRelation).Name).FindRelation) == null) ||
                    (element is CEntity && model.Snapshot.Entities.Find(new CModelFinder((element as CEntity).Name).FindEntity) == null))
                {
                    copyable.Clear();
                    break;
                }
            }
            return copyable;
        }

        /// <summary>
        /// Marks the new draw selected, then moves it 25 units right and down at a time until its
        /// top-left corner matches no existing draw. Example: with draws at (100,100) and
        /// (125,125), a new draw at (100,100) ends at (150,150).
        /// </summary>
        protected void AddToDrawing(CDiagram diagram, List<CModelElement> newElements, CDraw newDraw)
        {
            newDraw.Selected = true;

            while (HidesDrawElement(diagram, newDraw))
            {
                newDraw.BoundingBox.X += 25;
                newDraw.BoundingBox.Y += 25;
            }

            newElements.Add(newDraw);
            diagram.DrawElements.Add(newDraw);
        }

        /// <summary>
        /// Only an exact match of the top-left X and Y counts as hiding. Boxes that overlap at
        /// other positions do not.
        /// </summary>
        protected bool HidesDrawElement(CDiagram diagram, CDraw newDraw)
        {
            foreach (CDraw draw in diagram.DrawElements)
            {
                if (newDraw.BoundingBox.X == draw.BoundingBox.X && newDraw.BoundingBox.Y == draw.BoundingBox.Y)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
