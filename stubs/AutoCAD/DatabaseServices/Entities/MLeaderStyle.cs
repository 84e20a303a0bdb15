// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.MLeaderStyle): the multileader style kept in
// the database's multileader style dictionary. Written from the add-in's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps a multileader style's settings, which any setter changes only once the style is open
    /// for write; DwgOutFields writes them and DwgInFields must read them back in the same order,
    /// and PostMLeaderStyleToDb names the style and enters it in its database's multileader style
    /// dictionary.
    /// </summary>
    public class MLeaderStyle : DBObject
    {
        private string name = "";
        private ContentType contentType = ContentType.MTextContent;
        private ObjectId blockId;
        private BlockConnectionType blockConnectionType = BlockConnectionType.ConnectExtents;
        private double arrowSize = 4;
        private ObjectId arrowSymbolId;
        private double doglegLength = 8;
        private bool enableDogleg = true;
        private int maxLeaderSegmentsPoints = 2;
        private double scale = 1;

        public MLeaderStyle()
        {
        }

        public string Name
        {
            get => name;
            set { AssertWriteEnabled(); name = value ?? ""; }
        }

        public ContentType ContentType
        {
            get => contentType;
            set { AssertWriteEnabled(); contentType = value; }
        }

        public ObjectId BlockId
        {
            get => blockId;
            set { AssertWriteEnabled(); blockId = value; }
        }

        public BlockConnectionType BlockConnectionType
        {
            get => blockConnectionType;
            set { AssertWriteEnabled(); blockConnectionType = value; }
        }

        public double ArrowSize
        {
            get => arrowSize;
            set { AssertWriteEnabled(); arrowSize = value; }
        }

        public ObjectId ArrowSymbolId
        {
            get => arrowSymbolId;
            set { AssertWriteEnabled(); arrowSymbolId = value; }
        }

        public double DoglegLength
        {
            get => doglegLength;
            set { AssertWriteEnabled(); doglegLength = value; }
        }

        public bool EnableDogleg
        {
            get => enableDogleg;
            set { AssertWriteEnabled(); enableDogleg = value; }
        }

        public int MaxLeaderSegmentsPoints
        {
            get => maxLeaderSegmentsPoints;
            set { AssertWriteEnabled(); maxLeaderSegmentsPoints = value; }
        }

        public double Scale
        {
            get => scale;
            set { AssertWriteEnabled(); scale = value; }
        }

        /// <summary>Names the style and enters it in the database's multileader style dictionary; returns its id.</summary>
        public ObjectId PostMLeaderStyleToDb(Database database, string styleName)
        {
            if (database == null)
            {
                throw new System.ArgumentNullException(nameof(database));
            }
            name = styleName;
            var dictionary = database.Get<DBDictionary>(database.MLeaderStyleDictionaryId);
            ObjectId id = ObjectId.Null;
            Owned.Change(dictionary, () => id = dictionary.SetAt(styleName, this));
            return id;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(name);
            filer.WriteInt32((int)contentType);
            filer.WriteHardPointerId(blockId);
            filer.WriteInt32((int)blockConnectionType);
            filer.WriteDouble(arrowSize);
            filer.WriteHardPointerId(arrowSymbolId);
            filer.WriteDouble(doglegLength);
            filer.WriteBoolean(enableDogleg);
            filer.WriteInt32(maxLeaderSegmentsPoints);
            filer.WriteDouble(scale);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            name = filer.ReadString();
            contentType = (ContentType)filer.ReadInt32();
            blockId = filer.ReadHardPointerId();
            blockConnectionType = (BlockConnectionType)filer.ReadInt32();
            arrowSize = filer.ReadDouble();
            arrowSymbolId = filer.ReadHardPointerId();
            doglegLength = filer.ReadDouble();
            enableDogleg = filer.ReadBoolean();
            maxLeaderSegmentsPoints = filer.ReadInt32();
            scale = filer.ReadDouble();
        }
    }
}
