using Obnevio.Serialization;
using Obnevio.Workflow.BusinessProcess;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel.Objects {
  /// <summary>
  /// Base class intended to be used by cache objects that can use a message cache to cut down on process transfer sizes.
  /// </summary>
  public abstract class XmlDocumentBaseWithCache : XmlDocumentBase {
    /// <summary>
    /// The empty string always has this ID on both the writing and reading sides, so it never needs
    /// an entry in the cache element.
    /// </summary>
    private const int EmptyStringID = 1;

    /// <summary>
    /// Populates the message cache element with subclass-specific entries prior to serializing.
    /// This method is responsible for serializing its own entries into the message cache element, based off of the local message cache.
    /// </summary>
    protected abstract void ProcessMessagesToCache(Dictionary<String, Int64> messageCache, XmlElement messageCacheElement, Int64 messageNumberSeed);

    /// <summary>
    /// Creates a message cache dictionary that has preloaded values for the empty string and taken values from the message cache element, if it is provided.
    /// </summary>
    /// <param name="messageCacheElement">The XML element to create the message cache from, if necessary.</param>
    /// <returns>A new dictionary that maps messages to IDs.</returns>
    protected Dictionary<String, Int64> CreateMessageCache(XmlElement messageCacheElement) {
      Dictionary<string, Int64> localMessageCache = new Dictionary<string, Int64>();

      //always add empty string with known ID to message cache, ID 1
      localMessageCache[String.Empty] = EmptyStringID;
      
      // Subclasses assign new IDs above this seed, so the first cached message gets ID 2.
      Int64 messageIDSeed = EmptyStringID;
      ProcessMessagesToCache(localMessageCache, messageCacheElement, messageIDSeed);
      return localMessageCache;
    }

    /// <summary>
    /// Sets the contents of a cache entry to the message text and caches it, if it wasn't already cached.
    /// Returns the message ID seed that was generated, if any.
    /// </summary>
    /// <param name="messageCache">The dictionary that maps message text to IDs or -1 to mean the message hasn't been cached.</param>
    /// <param name="message">The text of the message being displayed or logged.</param>
    /// <param name="messageIDSeed">The value used to create sequential message IDs.</param>
    /// <param name="messageCacheElement">Element used to store all of the message cache's mappings for XML serialization to the process.</param>
    protected static Int64 CacheMessage(Dictionary<String, Int64> messageCache, String message, Int64 messageIDSeed, XmlElement messageCacheElement) {
      Int64 msgID;
      // Null and empty messages are never cached; the empty string already has ID 1.
      if (!String.IsNullOrEmpty(message)) {
        if (messageCache.TryGetValue(message, out msgID)) {
          //if the ID is less than or equal to zero, indicating that the message isn't cached and needs its own unique id
          if (msgID <= 0) {
            //throw it into the next slot in the list. the seed is incremented and written back out
            msgID = ++messageIDSeed;
            //write it to the local cache right away and to the element for serialization
            messageCache[message] = msgID;
            // Entries are written as <I ID="n" MSG="text"/>, which ReadMessageCache parses.
            XmlElement idElement = XmlUtility.AppendElement(messageCacheElement, "I");
            XmlUtility.SetAttribute(idElement, "ID", msgID);
            idElement.SetAttribute("MSG", message);
          }
        } else {
          //messages that aren't found in the message cache are invalid, and treated as if they are short-lived or development-time-only messages.
          messageCache[message] = -1;
        }
      }

      // The caller must pass the returned seed to the next call, or IDs will repeat.
      return messageIDSeed;
    }


    //deserialization utility functions
    /// <summary>
    /// Utility function for loading the message out from an element. Tries to read the message attribute.
    /// If it doesn't exist, it tries to read the ID attribute and then resolve that in the message cache using the provided mapping.
    /// </summary>
    /// <param name="element">The XML element view of the message cache.</param>
    /// <param name="messageCache">A dictionary mapping IDs to the text of a message.</param>
    /// <param name="messageAttr">Message XML attribute.</param>
    /// <param name="idAttr">Message ID XML attribute.</param>
    /// <returns>The message, resolved from either an ID or direct string value.</returns>
    protected static String GetCachedAttribute(XmlElement element, Dictionary<Int64, String> messageCache, string messageAttr, string idAttr) {
      // Where the message and ID attributes share a name, the attribute holds an ID.
      if (messageAttr != idAttr && element.HasAttribute(messageAttr)) {
        return element.GetAttribute(messageAttr);
      } else {
        // If neither attribute is present, the default ID 1 resolves to the empty string. An ID
        // missing from the cache throws KeyNotFoundException.
        return messageCache[XmlUtility.GetAttributeAsInt64(element, idAttr, EmptyStringID)];
      }
    }

    /// <summary>
    /// Retrieves an ID from the provided message cache. If the message is null, returns 0 (indicating the message isn't present at all).
    /// </summary>
    /// <param name="messageCache">Message Text to ID mapping.</param>
    /// <param name="message">The text of the message that was stored.</param>
    protected static Int64 GetIDFromCache(Dictionary<String, Int64> messageCache, String message) {
      // Zero means no attribute is written, which is how null stays different from the empty
      // string.
      if (message == null) {
        //the message doesn't exist
        return 0;
      }

      if (messageCache == null) {
        //the message string should be serialized verbatim
        return -1;
      }

      // Throws if the message was never passed through the cache, so every message written must be
      // cached first.
      return messageCache[message];
    }

    /// <summary>
    /// Utility function for reading a message cache from an XML element.
    /// </summary>
    /// <param name="messageCacheElement">The XML element that contains the contents of a serialized message cache.</param>
    /// <param name="messageCache">A dictionary in which to store the message mappings.</param>
    protected static void ReadMessageCache(XmlElement messageCacheElement, Dictionary<Int64, String> messageCache) {
      if (messageCacheElement != null) {
        foreach (XmlElement e in messageCacheElement.GetElementsByTagName("I")) {
          var messageID = XmlUtility.GetAttributeAsInt64(e, "ID", -1);
          var message = e.GetAttribute("MSG");
          // Entries with a missing or non-positive ID are skipped, because they cannot be
          // referenced.
          if (messageID > 0) {
            messageCache[messageID] = message;
          }
        }
      }

      //always add the empty string
      messageCache[EmptyStringID] = String.Empty;
    }

    /// <summary>
    /// Utility function for writing a cacheable message (a message that has a potential to be repeated many times), either serialized or as a cache entry, depending on the message cache.
    /// If a message cache is present, this function implies the existence of a metadata element that contains the message to ID mapping necessary to appropriately express the cached message.
    /// </summary>
    /// <param name="messageCache">A dictionary that maps messages to IDs, acting as the message cache. If null, the message isn't considered cached at all. If the ID mapping resolves to a negative value, the message is treated as not cached. If the ID mapping resolves to zero, no attribute is written.</param>
    /// <param name="messageElement">The XML element that is to have its attributes set.</param>
    /// <param name="messageText">The message to cache (or not).</param>
    /// <param name="messageAttr">The attribute that contains a message string.</param>
    /// <param name="idAttr">The attribute that contains a message ID.</param>
    private static void WriteCachedMessage(Dictionary<String, Int64> messageCache, XmlElement messageElement, String messageText, string messageAttr, string idAttr) {
      var id = GetIDFromCache(messageCache, messageText);

      // A positive ID writes only the ID attribute; the reader resolves it through the cache
      // element.
      if (id > 0) {
        //the message exists in the cache
        XmlUtility.SetAttribute(messageElement, idAttr, id);
      } else if (id < 0) {
        //the string didn't exist in the cache
        messageElement.SetAttribute(messageAttr, messageText);
      }
      //if the id is zero, simply set no attributes
    }
  }
}
