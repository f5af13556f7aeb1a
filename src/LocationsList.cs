/*
 * Holds locationStruct values in a singly linked list, with access by position and a forward
 * cursor. The cursor, current, is static and so shared by every instance, and every method except
 * AddNode moves it. GetFirstLocation starts a walk and each GetNextLocation continues it, so
 * calling any other reader in between restarts or ends that walk. Reads past the end return a
 * newly constructed locationStruct instead of throwing.
 */
using System.Collections.Generic;

namespace PolarisView
{
  class LocationsList
  {
    private Node head;
    private static Node current;

    public locationStruct GetLast()
    {
      locationStruct thisLoc = new locationStruct();

      // Walks the whole list to reach the tail; an empty list returns a new, unfilled location.
      current = head;
      while (current != null)
      {
        thisLoc = current.data;
        current = current.next;
      }

      return thisLoc;
    }

    public locationStruct GetFirstLocation()
    {
      locationStruct firstLocation = new locationStruct();

      current = head;
      if (current == null)
      {
        return firstLocation;
      }

      firstLocation = current.data;
      // The cursor is left on the second node, where GetNextLocation picks up.
      current = current.next;

      return firstLocation;
    }

    public locationStruct GetNextLocation()
    {
      locationStruct nextLocation = new locationStruct();

      if (current == null)
      {
        return nextLocation;
      }

      nextLocation = current.data;
      current = current.next;

      return nextLocation;
    }

    public locationStruct GetNthLocation(int idx)
    {
      locationStruct thisLoc = new locationStruct();
      int inc = 0;

      current = head;
      while (current != null)
      {
        thisLoc = current.data;
        // A negative idx never matches, so the walk runs past the end and the empty location is
        // returned.
        if (inc == idx) break;
        current = current.next;
        inc++;
      }

      // Past the end: return an empty location
      if (current == null) thisLoc = new locationStruct();

      return thisLoc;


    }

    public void ModifyNthLocation(int idx, ref locationStruct newData)
    {
      int inc = 0;

      current = head;
      while (current != null)
      {
        if (inc == idx)
        {
          // Every field except name and id is copied, so the location keeps its name and id; an
          // idx past the end changes nothing.
          current.data.latDeg = newData.latDeg;
          current.data.latDir = newData.latDir;
          current.data.latitude = newData.latitude;
          current.data.latMin = newData.latMin;
          current.data.latSec = newData.latSec;
          current.data.longDeg = newData.longDeg;
          current.data.longDir = newData.longDir;
          current.data.longitude = newData.longitude;
          current.data.longMin = newData.longMin;
          current.data.longSec = newData.longSec;
          current.data.timezone = newData.timezone;

          break;
        }

        current = current.next;
        inc++;

      }
    }


    public int GetLocationCount()
    {
      int thisInc = 0;
      current = head;
      while (current != null)
      {
        current = current.next;
        thisInc++;
      }
      return thisInc;
    }




    public void AddNode(locationStruct lsData)
    {
      Node newNode;
      Node temp;    // Use to Find Empty Node

      // List is empty - Create
      if (head == null)
      {
        head = new Node();
        head.data = lsData;
        head.next = null;
      }

      // Add Node to the End of the List
      else
      {
        newNode = new Node();
        newNode.data = lsData;

        // Finds the tail by walking from head, so each append takes time in proportion to the list
        // length.
        for (temp = head; temp.next != null; temp = temp.next) ;

        temp.next = newNode;

      }
    }
  }

  public class Node
  {
    public Node next;
    public locationStruct data;
  }
}
