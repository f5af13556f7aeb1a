/*
 * Loads a list of geographic locations from an XML file into the shared static LocationsList, and
 * writes that list back. readLocations replaces the list and turns each location's degree, minute
 * and second fields into signed decimal latitude and longitude. saveLocation writes every listed
 * location, while deleteLocation writes all but one and then reloads the file. Both writers first
 * rename the existing file to a ".old" backup and then build the XML by hand, so their element
 * names must match the ones readLocations switches on. Errors are reported in message boxes
 * instead of being thrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace PolarisView
{
  class Locations
  {
    /// <summary>
    /// Shared by all callers; readLocations swaps in a new list, so a reference taken before a
    /// reload still points to the old one.
    /// </summary>
    public static LocationsList locationList;
    /// <summary>
    /// Counts the root's child nodes from the last load, not the stored locations; nodes without
    /// children are counted here but never added to the list.
    /// </summary>
    public static int locationsCount;

    public static void readLocations(string locationFileName)
    {
      XmlTextReader reader = new XmlTextReader(locationFileName);
      XmlElement root;

      XmlNode location;
      XmlNode data;
      XmlDocument locationsXML = new XmlDocument();
      // With no resolver, Load does not fetch external resources the document refers to, such as
      // an external DTD.
      locationsXML.XmlResolver = null;


      try
      {

        // The new list is in place before Load runs, so if the file is missing or malformed the
        // program carries on with an empty list, as the error message says.
        locationList = new LocationsList();

        int idxData;
        int countData;
        int idxLocInc;
        locationStruct tempLocation = new locationStruct();

        locationsXML.Load(locationFileName);

        root = locationsXML.DocumentElement;

        // Every child node is counted, including comments, and each location's position among
        // them becomes its id. Only nodes with children become sites.
        locationsCount = root.ChildNodes.Count;
        // Start Looping Through the Locations Nodes
        for (idxLocInc = 0; idxLocInc < locationsCount; idxLocInc++)
        {
          location = root.ChildNodes.Item(idxLocInc);

          // Ignore Empty Nodes (shouldn't be any)
          if (location.HasChildNodes)
          {
            // Each location starts from defaults (an empty name, zeros, east and north), so an
            // element it lacks is not taken from the location before it.
            tempLocation = new locationStruct();
            tempLocation.name = "";
            tempLocation.id = idxLocInc;
            countData = location.ChildNodes.Count;

            for (idxData = 0; idxData < countData; idxData++)
            {
              data = location.ChildNodes.Item(idxData);
              // Element names are matched case-sensitively, and unknown elements fall to the
              // default branch and are ignored.
              switch (data.Name)
              {
                case "name":
                  tempLocation.name = data.InnerText;
                  break;
                case "longDeg":
                  // int.Parse throws on non-numeric text; the catch then ends the whole load, and
                  // the locations added before this one stay in the list.
                  tempLocation.longDeg = int.Parse(data.InnerText);
                  break;
                case "longMin":
                  tempLocation.longMin = int.Parse(data.InnerText);
                  break;
                case "longSec":
                  // float.Parse reads with the current culture, the same culture the writers'
                  // ToString uses when saving.
                  tempLocation.longSec = float.Parse(data.InnerText);
                  break;
                case "longDir":
                  tempLocation.longDir = data.InnerText;
                  break;
                case "latDeg":
                  tempLocation.latDeg = int.Parse(data.InnerText);
                  break;
                case "latMin":
                  tempLocation.latMin = int.Parse(data.InnerText);
                  break;
                case "latSec":
                  tempLocation.latSec = float.Parse(data.InnerText);
                  break;
                case "latDir":
                  tempLocation.latDir = data.InnerText;
                  break;
                case "timezone":
                  // Unlike the coordinate fields, a timezone that is not a number does not stop
                  // the load; it becomes 0.
                  if (!int.TryParse(data.InnerText,
                      out tempLocation.timezone))
                  {
                    tempLocation.timezone = 0;
                  }
                  break;
                default:
                  break;
              }
            }

            // Calculate Latitude and Longitude
            tempLocation.longitude = tempLocation.longDeg +
                                     tempLocation.longMin / 60.0f +
                                     tempLocation.longSec / 3600.0f;

            // Example: 71° 30' 36" W gives 71 + 0.5 + 0.01 = 71.51, which is negated here to
            // -71.51. Only an exact "W" negates, so "w" or a missing direction stays positive.
            if (tempLocation.longDir == "W")
            {
              tempLocation.longitude = tempLocation.longitude * (-1);
            }

            tempLocation.latitude = tempLocation.latDeg +
                                    tempLocation.latMin / 60.0f +
                                    tempLocation.latSec / 3600.0f;

            // In the same way, only an exact "S" makes the latitude negative.
            if (tempLocation.latDir == "S")
            {
              tempLocation.latitude = tempLocation.latitude * (-1);
            }

            // AddNode appends, so list order follows file order, and deleteLocation's index refers
            // to that order.
            locationList.AddNode(tempLocation);
          }

        }
      }
      catch (SystemException e)
      {
        // SystemException covers a missing file, XML syntax errors and number-format errors alike.
        MessageBox.Show("ERROR opening file " + locationFileName + 
              "!\nWill Run Polaris View with no saved locations.\n\n" +
              e.Message, "ERROR",
              MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }

    }


    /// <summary>
    /// Delete a Location From the Locations File
    /// </summary>
    public static void deleteLocation(int idxToDelete, string locationFileName)
    {
      // Used to Create a Numbered ID
      locationStruct oneLocation;
      int count;
      int idx = 0;  // Series counter

      try
      {
        if (File.Exists(locationFileName + ".old"))
        {
          File.Delete(locationFileName + ".old");
        }
        // Any earlier backup is deleted first because File.Move fails when the target exists; the
        // live file is then moved aside so the StreamWriter below starts a fresh file.
        File.Move(locationFileName, locationFileName + ".old");
      }
      catch (SystemException e)
      {
        // If the backup fails, answering No leaves both the file and the list untouched; Yes goes
        // on and overwrites the file without a backup.
        if (MessageBox.Show("ERROR backing up '" + locationFileName + 
              "' file!\n\n" + e.Message + 
              "\n\n Continue Trying To Save Changes?", 
              "ERROR", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) ==
              DialogResult.No)
        {
          return;
        }
      }

      // Save new Locations File
      try
      {
        StreamWriter sw;
        sw = new StreamWriter(locationFileName);
        // StreamWriter writes UTF-8 by default, which matches this declaration.
        sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
        sw.WriteLine("<locations>");

        // idxToDelete is a 0-based position in list order, not the id attribute; an index outside
        // 0 to count-1 writes every location back.
        count = locationList.GetLocationCount();
        for (idx = 0; idx < count; idx++)
        {
          // Skip location to Delete
          if (idx != idxToDelete)
          {
            oneLocation = locationList.GetNthLocation(idx);
            // Past the end GetNthLocation hands back a new, unfilled location; any entry whose
            // name is null is left out of the file.
            if (oneLocation.name != null)
            {
              // The id attribute keeps the old position, so ids skip the deleted index;
              // readLocations ignores the attribute and numbers locations by position on reload.
              sw.WriteLine("  <location id=\"" + idx + "\">");
              // The ampersand and angle brackets are escaped so the name does not break the XML.
              sw.WriteLine("    <name>" + oneLocation.name.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</name>");
              sw.WriteLine("    <longDeg>" + oneLocation.longDeg.ToString() + "</longDeg>");
              sw.WriteLine("    <longMin>" + oneLocation.longMin.ToString() + "</longMin>");
              sw.WriteLine("    <longSec>" + oneLocation.longSec.ToString() + "</longSec>");
              sw.WriteLine("    <latDeg>" + oneLocation.latDeg.ToString() + "</latDeg>");
              sw.WriteLine("    <latMin>" + oneLocation.latMin.ToString() + "</latMin>");
              sw.WriteLine("    <latSec>" + oneLocation.latSec.ToString() + "</latSec>");
              sw.WriteLine("    <longDir>" + oneLocation.longDir + "</longDir>");
              sw.WriteLine("    <latDir>" + oneLocation.latDir + "</latDir>");
              sw.WriteLine("    <timezone>" + oneLocation.timezone.ToString() + "</timezone>");
              sw.WriteLine("  </location>");

            }
          }
        }

        sw.WriteLine("</locations>");

        // Close flushes the text, and the success message appears only if no write threw.
        sw.Close();
        MessageBox.Show("Changes Saved to File '" + locationFileName + "'.", "Changes Saved",
                         MessageBoxButtons.OK, MessageBoxIcon.Information);

      }
      catch (SystemException e)
      {
        MessageBox.Show("ERROR saving file " + locationFileName +
              "!\nChanges Were Not Saved.\n\n" +
              e.Message, "ERROR",
              MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      // The reload runs after either outcome, rebuilding the list and its position-based ids from
      // whatever the file now holds.
      readLocations(locationFileName);

    }


    /// <summary>
    /// Save All Locations to the Locations File
    /// </summary>
    public static void saveLocation(string locationFileName)
    {
      // Used to Create a Numbered ID
      locationStruct oneLocation;
      string nextLoc;
      int idx = 0;  // Series counter

      try
      {
        if (File.Exists(locationFileName + ".old"))
        {
          File.Delete(locationFileName + ".old");
        }
        // Same backup step as in deleteLocation: the old backup is removed, then the live file is
        // renamed.
        File.Move(locationFileName, locationFileName + ".old");
      }
      catch (SystemException e)
      {
        if (MessageBox.Show("ERROR backing up '" + locationFileName + 
              "' file!\n\n" + e.Message + 
              "\n\n Continue Trying To Save Changes?", 
              "ERROR", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) ==
              DialogResult.No)
        {
          return;
        }
      }

      // Save new Locations File
      try
      {
        StreamWriter sw;

        sw = new StreamWriter(locationFileName);

        sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
        sw.WriteLine("<locations>");

        // GetFirstLocation and GetNextLocation share the list's static cursor, so nothing else may
        // walk the list while this loop runs.
        oneLocation = locationList.GetFirstLocation();
        nextLoc = oneLocation.name;
        // The loop stops at the first location whose name is null, which includes the new,
        // unfilled location returned once the cursor passes the end.
        while (nextLoc != null)
        {
          // Ids are rewritten as 0, 1, 2 and so on, but the list in memory keeps the ids from the
          // last load because nothing is reloaded here.
          sw.WriteLine("  <location id=\"" + idx + "\">");
          // The ampersand is replaced first so that the &lt; and &gt; added next are not escaped
          // again: "A&B<C" becomes "A&amp;B&lt;C".
          sw.WriteLine("    <name>" + oneLocation.name.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</name>");
          sw.WriteLine("    <longDeg>" + oneLocation.longDeg.ToString() + "</longDeg>");
          sw.WriteLine("    <longMin>" + oneLocation.longMin.ToString() + "</longMin>");
          sw.WriteLine("    <longSec>" + oneLocation.longSec.ToString() + "</longSec>");
          sw.WriteLine("    <latDeg>" + oneLocation.latDeg.ToString() + "</latDeg>");
          sw.WriteLine("    <latMin>" + oneLocation.latMin.ToString() + "</latMin>");
          sw.WriteLine("    <latSec>" + oneLocation.latSec.ToString() + "</latSec>");
          sw.WriteLine("    <longDir>" + oneLocation.longDir + "</longDir>");
          sw.WriteLine("    <latDir>" + oneLocation.latDir + "</latDir>");
          sw.WriteLine("    <timezone>" + oneLocation.timezone.ToString() + "</timezone>");
          sw.WriteLine("  </location>");

          idx++;

          oneLocation = locationList.GetNextLocation();
          nextLoc = oneLocation.name;
        }

        sw.WriteLine("</locations>");

        sw.Close();
        MessageBox.Show("Changes Saved to File '" + locationFileName + "'.", "Changes Saved",
                         MessageBoxButtons.OK, MessageBoxIcon.Information);

      }
      catch (SystemException e)
      {
        MessageBox.Show("ERROR saving file " + locationFileName +
              "!\nChanges Were Not Saved.\n\n" +
              e.Message, "ERROR",
              MessageBoxButtons.OK, MessageBoxIcon.Error);
      }


    }
  }
}
