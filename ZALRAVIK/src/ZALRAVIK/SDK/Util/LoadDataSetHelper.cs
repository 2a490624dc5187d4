/*
 * Builds a dictionary of recognition target sets from XML files under the streaming assets
 * ZalraVik folder. LoadData rebuilds the shared dictionary through three steps. First it adds a
 * placeholder entry, then GetXmlList picks out the XML files that have a matching subfolder, then
 * ParseXml turns each file's KeyItem elements into TargetInfo values. A KeyItem is kept only when
 * its .db file exists. The default name, scale ratio and placeholder size used by TargetInfo come
 * from static fields set in the static constructor, and callers read the result through DataSet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using UnityEngine;

namespace ZALRAVIK.SDK.Util
{
    public struct TargetInfo
    {
        public string name;
        public string extension;
        public float width;
        public float height;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TargetInfo(string strName)
        {
            // The placeholder form uses the name as its extension too, and takes the default size
            // of 6 by 6 instead of scaled dimensions.
            name = extension = strName;
            width = height = LoadDataSetHelper.DefaultLength;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TargetInfo(string strName, int iWidth, int iHeight, string strExt)
        {
            name = strName;
            // Integer sizes from the XML are scaled by DefaultDisplayRatio, so width 640 and
            // height 480 become 6.4 and 4.8.
            width = iWidth * LoadDataSetHelper.DefaultDisplayRatio;
            extension = strExt;
            height = iHeight * LoadDataSetHelper.DefaultDisplayRatio;
        }
    }

    public sealed class LoadDataSetHelper
    {
        private static LoadDataSetHelper m_instance;
        /// <summary>
        /// Keys are DefaultInfo for the placeholder, or an XML file name without its extension;
        /// values are the targets that file yielded.
        /// </summary>
        private Dictionary<string, List<TargetInfo>> m_dataSet;
        private string m_dataSetPath;

        public Dictionary<string, List<TargetInfo>> DataSet
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_dataSet; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public static LoadDataSetHelper GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new LoadDataSetHelper();
            }
            return m_instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadData()
        {
            // The dictionary is reused across calls and emptied first, so a reload does not keep
            // sets that have since disappeared.
            if(m_dataSet == null)
            {
                m_dataSet = new Dictionary<string, List<TargetInfo>>();
            }
            else
            {
                m_dataSet.Clear();
            }

            // The folder the targets load from (see ZalraVikTarget.Load).
            m_dataSetPath = Application.streamingAssetsPath + "/ZalraVik";
            var strXmlList = GetXmlList(m_dataSetPath);
            // The placeholder goes in before any file is read. A file named with the same text as
            // DefaultInfo would then hit a duplicate key in Add and throw.
            m_dataSet.Add(DefaultInfo, new List<TargetInfo>() { new TargetInfo(DefaultInfo) });

            foreach (var uri in strXmlList)
            {
                var list = ParseXml(uri);

                // Null (malformed XML) and empty lists are both skipped, so such files get no key
                // at all.
                if ((list != null) && (list.Count > 0))
                {
                    m_dataSet.Add(Path.GetFileNameWithoutExtension(uri), list);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetXmlList(string path)
        {
            List<string> ret = new List<string>();
            string[] files = null;
            try
            {
                // On Windows a three-letter extension pattern can also match longer extensions,
                // which the EndsWith test below filters out.
                files = System.IO.Directory.GetFiles(path, "*.xml");
                foreach (var item in files)
                {
                    if (item.EndsWith(".xml"))
                    {
                        string directory = Path.GetDirectoryName(item);
                        string setFolder = Path.Combine(directory, Path.GetFileNameWithoutExtension(item));
                        // An XML file counts only if a folder with its base name sits beside it;
                        // for example, ZalraVik/books.xml needs ZalraVik/books.
                        if (Directory.Exists(setFolder))
                            ret.Add(item);
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                // A missing folder yields an empty list, so LoadData ends up holding only the
                // placeholder entry.
                Debug.Log("no Path :" + path);
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<TargetInfo> ParseXml(string filePath)
        {
            List<TargetInfo> retList = new List<TargetInfo>();
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while
            // loading.
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.Load(filePath);
            }
            catch (XmlException)
            {
                // Null marks unparsable XML; a missing root gives an empty list instead, and
                // LoadData treats both the same way.
                return null;
            }
           
            // The // path matches the first KeyItemList element found anywhere in the document,
            // not only at the root.
            XmlNode root = xmlDocument.SelectSingleNode("//KeyItemList");

            if (root == null)
                return retList;

            XmlNodeList xmlNodeList = root.ChildNodes;

            string directory = Path.GetDirectoryName(filePath);
            string setFolder = Path.Combine(directory, Path.GetFileNameWithoutExtension(filePath));

            foreach (XmlNode xmlNode in xmlNodeList)
            {
                if (!xmlNode.Name.Equals("KeyItem"))
                    continue;
                
                // For example, KeyItem name "cover" in books.xml is checked against
                // ZalraVik/books/cover.db.
                string tempPath = Path.Combine(setFolder, xmlNode.Attributes["name"].Value);
                tempPath += ".db";

                if (File.Exists(tempPath))
                {
                    // A missing attribute throws NullReferenceException and a non-integer size
                    // throws FormatException, and neither is caught here or in LoadData.
                    TargetInfo targetInfo = new TargetInfo(xmlNode.Attributes["name"].Value,
                        int.Parse(xmlNode.Attributes["width"].Value),
                        int.Parse(xmlNode.Attributes["height"].Value),
                        xmlNode.Attributes["extName"].Value);
                    retList.Add(targetInfo);
                }
            }

            return retList;
        }

        public static string DefaultInfo;
        public static float DefaultDisplayRatio;
        public static float DefaultLength;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LoadDataSetHelper()
        {
            // These defaults are set before any TargetInfo constructor or LoadData call can read
            // them.
            DefaultInfo = "----";
            DefaultDisplayRatio = 0.01f;
            DefaultLength = 6;
        }
    }
}
