/*
 * Parses a whole layout table into memory and answers glyph substitution and ligature queries from
 * it. A constructor resolves each script's language systems into one merged list of feature
 * indexes, each feature's lookup indexes, and each lookup's type. For types 1 and 4 it also stores
 * each lookup's subtable offsets and coverage tables. Queries walk from script to feature to
 * lookup to subtable, use a CoverageTable to get the glyph's coverage index, then read the answer
 * from the retained bytes. Every offset kept is an absolute position in data.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

namespace App.Model
{
	/// <summary>
	/// Summary description for LayoutTable.
	/// </summary>
	class LayoutTable
	{
		/// <summary>
		/// The entire table's bytes; stored subtable offsets and all query reads index into this
		/// array.
		/// </summary>
		private byte[] data;
		/// <summary>
		/// Maps a script tag to an ArrayList of feature indexes, merged across the default and all
		/// named language systems.
		/// </summary>
		private Hashtable scripts;
		/// <summary>
		/// Feature tags by feature index; queries match a feature by comparing its tag here.
		/// </summary>
		private string[] featureTags;
		/// <summary>
		/// For each feature index, an ArrayList of lookup list indexes in file order.
		/// </summary>
		private ArrayList featureLookups;
		/// <summary>
		/// Lookup type for each lookup index; only types 1 and 4 have their subtables parsed.
		/// </summary>
		private int[] lookupTypes;
		/// <summary>
		/// For each lookup index, an ArrayList of absolute subtable offsets. It is empty for types
		/// other than 1 and 4, so positions stay aligned with lookupTypes.
		/// </summary>
		private ArrayList subtableOffsets;
		/// <summary>
		/// For each lookup index, a list of CoverageTable objects parallel to the same lookup's
		/// entry in subtableOffsets.
		/// </summary>
		private ArrayList coverages;

		/// <summary>
		/// Leaves every field null; GetLigatures(int) checks for this and returns null.
		/// </summary>
		public LayoutTable()
		{
		}
		/// <summary>
		/// Reads the stream from its start into data, then parses scripts, features and lookups in
		/// that order. The header offsets at bytes 4, 6 and 8 are relative to the table start.
		/// </summary>
		public LayoutTable( Stream stream )
		{
			int length = (int)stream.Length;
			data = new byte[length];
			stream.Seek( 0, SeekOrigin.Begin );
			stream.Read( data, 0, length );

			// read the version
			StreamReader.ReadUInt32( data, 0 );

			// read the offset of the ScriptList Table
			int scriptListOffset = (int)StreamReader.ReadUInt16( data, 4 );

			// read the offset of the FeatureList Table
			int featureListOffset = (int)StreamReader.ReadUInt16( data, 6 );

			// read the offset of the LookupList Table
			int lookupListOffset = (int)StreamReader.ReadUInt16( data, 8 );

			// read the ScriptRecord Count
			int scriptCount = (int)StreamReader.ReadUInt16( data, scriptListOffset );


			scripts = new Hashtable();

			// Script records are 6 bytes each after the 2-byte count: a 4-byte tag, then an offset
			// relative to the script list. Record i's offset therefore sits at scriptListOffset +
			// 6*(i+1); for example, record 0 is at +6.
			for ( int i = 0; i < scriptCount; i++ )
			{
				// read the ScriptTag to identify Script
				string scriptTag = Encoding.ASCII.GetString( data, scriptListOffset+2+6*i, 4 );
				ArrayList featureIndexes = new ArrayList();

				// read the offset to Script Table
				int scriptOffset = (int)StreamReader.ReadUInt16( data, scriptListOffset + 6*(i+1) )+scriptListOffset;

				int langSysOffset = (int)StreamReader.ReadUInt16( data, scriptOffset ); // defaultLangSys
				// An offset of 0 means the script has no default language system, so none of its
				// feature indexes are added.
				if ( langSysOffset != 0 )
				{
					langSysOffset = langSysOffset + scriptOffset;
					// read ReqFeatureIndex
					int reqFeatureIndex = (int)StreamReader.ReadUInt16( data, langSysOffset+2 );
					// The value 0xFFFF marks that there is no required feature.
					if ( reqFeatureIndex != 0xFFFF )
					{
						featureIndexes.Add( reqFeatureIndex );
					}
					//read FeatureIndexCount
					int featureIndexCount = (int)StreamReader.ReadUInt16( data, langSysOffset+4 );

					// Default language system indexes are added without a duplicate check, unlike
					// the ordinary indexes of named systems below.
					for ( int j = 0; j < featureIndexCount; j++ )
					{
						int featureIndex = (int)StreamReader.ReadUInt16( data, langSysOffset + 6 +2*j );
						featureIndexes.Add( featureIndex );
					}

				}

				// read LangSysCount
				int langSysCount = (int)StreamReader.ReadUInt16( data, scriptOffset+2 );
				string langSysTag = "";
				// Named language system records follow the 4-byte script header, 6 bytes each,
				// with the tag at +4+6j and the offset at +8+6j. Their features join the same
				// list, so language systems are not told apart afterwards.
				for ( int j = 0; j < langSysCount; j++ )
				{
					langSysTag = Encoding.ASCII.GetString( data, scriptOffset + 4 +6*j, 4 );
					int langSysTableOffset = (int)StreamReader.ReadUInt16( data, scriptOffset + 2 +6*(j+1) ) + scriptOffset;

					int reqIndex = (int)StreamReader.ReadUInt16( data, langSysTableOffset+2 );   // read ReqFeatureIndex
					// The required index is added even if it is already present; only the ordinary
					// indexes are de-duplicated.
					if ( reqIndex != 0xFFFF )
					{
						featureIndexes.Add( reqIndex );
					}

					//read FeatureIndexCount
					int indexCount = (int)StreamReader.ReadUInt16( data, langSysTableOffset+4 );

					for ( int k = 0; k < indexCount; k++ )
					{
						int index = (int)StreamReader.ReadUInt16( data, langSysTableOffset + 6 +2*k );
						if ( !featureIndexes.Contains( index ) )
							featureIndexes.Add( index );
					}
				}
				// Hashtable.Add throws ArgumentException if two script records share a tag.
				scripts.Add( scriptTag, featureIndexes );
			}

			// Feature
			// read FeatureCount
			int featureCount = (int)StreamReader.ReadUInt16( data, featureListOffset );
			featureTags = new string[featureCount];
			featureLookups = new ArrayList();

			// Feature records mirror script records: tag at +2+6i, then an offset relative to the
			// feature list at +6+6i.
			for ( int i = 0; i < featureCount; i++ )
			{
				featureTags[i] = Encoding.ASCII.GetString( data, featureListOffset + 2+6*i, 4 ); // read FeatureTag

				ArrayList lookupIndexes = new ArrayList();
				// read the offset to Feature Table
				int featureOffset = (int)StreamReader.ReadUInt16( data, featureListOffset + 6*(i+1) ) + featureListOffset;

				// featureParams
				int featureParams = (int)StreamReader.ReadUInt16( data, featureOffset );
				// LookUpCount
				int lookupCount = (int)StreamReader.ReadUInt16( data, featureOffset+2 );

				// Lookup indexes start 4 bytes into the feature table, after the params word and
				// the count.
				for ( int j = 0; j < lookupCount; j++ )
				{
					// read LookupListIndex
					int lookupIndex = (int)StreamReader.ReadUInt16( data, featureOffset + 4 +2*j );
					lookupIndexes.Add( lookupIndex );
				}
				// Filled in feature order, so featureLookups[i] pairs with featureTags[i].
				featureLookups.Add( lookupIndexes );
			}

			// Lookup
			// read the LookupCount
			int lookupListCount = (int)StreamReader.ReadUInt16( data, lookupListOffset );

			lookupTypes = new int[lookupListCount];
			subtableOffsets = new ArrayList();
			coverages = new ArrayList();

			// Lookup offsets form a 2-byte array after the count, relative to the lookup list;
			// lookup i's offset is at lookupListOffset + 2*(i+1).
			for ( int i = 0; i < lookupListCount; i++ )
			{
				// read the offset to Lookup Table
				int lookupOffset = lookupListOffset + (int)StreamReader.ReadUInt16( data, lookupListOffset + 2*(i + 1) );
				lookupTypes[i] = (int)StreamReader.ReadUInt16( data, lookupOffset );
				// read LookupFlag
				int lookupFlag = (int)StreamReader.ReadUInt16( data, lookupOffset+2 );

				// read Subtable count
				int subtableCount = (int)StreamReader.ReadUInt16( data, lookupOffset+4 );
				ArrayList offsets = new ArrayList();
				ArrayList coverageList = new ArrayList();

				// In both parsed types, subtable offsets are read from +6+2j relative to the
				// lookup. The coverage offset is each subtable's second word, relative to that
				// subtable.
				switch ( lookupTypes[i] )
				{
					case 1 : //Single Substitution Subtable
						for ( int j = 0; j < subtableCount; j++ )
						{
							// offset to Single Substitution Subtable
							int subtableOffset = (int)StreamReader.ReadUInt16( data, lookupOffset+6+2*j )+lookupOffset;
							offsets.Add( subtableOffset );
							// read offset to Coverage Table
							int coverageOffset = (int)StreamReader.ReadUInt16( data, subtableOffset +2 ) + subtableOffset;
							CoverageTable coverage = new CoverageTable( data, coverageOffset );
							coverageList.Add( coverage );
						}
						break;
					case 4 : // Ligature Substitution Subtable
						for ( int j = 0; j < subtableCount; j++ )
						{
							// offset to Ligature Substitution Subtable
							int subtableOffset = (int)StreamReader.ReadUInt16( data, lookupOffset+6+2*j )+lookupOffset;
							offsets.Add( subtableOffset );
							// read offset to Coverage Table
							int coverageOffset = (int)StreamReader.ReadUInt16( data, subtableOffset +2 ) + subtableOffset;
							CoverageTable coverage = new CoverageTable( data, coverageOffset );
							coverageList.Add( coverage );
						}
						break;
					// Types 5 and 6, and any other type, leave both lists empty.
					case 5 :
						break;
					case 6 :
						break;
				}
				// An entry is appended for every lookup, even an empty one, so lookup index i
				// always reads subtableOffsets[i] and coverages[i].
				subtableOffsets.Add( offsets );
				coverages.Add( coverageList );
			}
		}

		/// <summary>
		/// Builds the same fields through the same parse steps as the single-argument constructor,
		/// so a change to the parse has to be made in both.
		/// </summary>
		public LayoutTable( Stream stream, bool flag )
		{
			int length = (int)stream.Length;
			data = new byte[length];
			stream.Seek( 0, SeekOrigin.Begin );
			stream.Read( data, 0, length );

			// read the version
			StreamReader.ReadUInt32( data, 0 );

			// read the offset of the ScriptList Table
			int scriptListOffset = (int)StreamReader.ReadUInt16( data, 4 );

			// read the offset of the FeatureList Table
			int featureListOffset = (int)StreamReader.ReadUInt16( data, 6 );

			// read the offset of the LookupList Table
			int lookupListOffset = (int)StreamReader.ReadUInt16( data, 8 );

			// read the ScriptRecord Count
			int scriptCount = (int)StreamReader.ReadUInt16( data, scriptListOffset );

			scripts = new Hashtable();

			for ( int i = 0; i < scriptCount; i++ )
			{
				// read the ScriptTag to identify Script
				string scriptTag = Encoding.ASCII.GetString( data, scriptListOffset+2+6*i, 4 );
				ArrayList featureIndexes = new ArrayList();

				// read the offset to Script Table
				int scriptOffset = (int)StreamReader.ReadUInt16( data, scriptListOffset + 6*(i+1) )+scriptListOffset;

				int langSysOffset = (int)StreamReader.ReadUInt16( data, scriptOffset ); // defaultLangSys
				if ( langSysOffset != 0 )
				{
					langSysOffset = langSysOffset + scriptOffset;
					// read ReqFeatureIndex
					int reqFeatureIndex = (int)StreamReader.ReadUInt16( data, langSysOffset+2 );
					if ( reqFeatureIndex != 0xFFFF )
					{
						featureIndexes.Add( reqFeatureIndex );
					}
					//read FeatureIndexCount
					int featureIndexCount = (int)StreamReader.ReadUInt16( data, langSysOffset+4 );

					for ( int j = 0; j < featureIndexCount; j++ )
					{
						int featureIndex = (int)StreamReader.ReadUInt16( data, langSysOffset + 6 +2*j );
						featureIndexes.Add( featureIndex );
					}

				}

				// read LangSysCount
				int langSysCount = (int)StreamReader.ReadUInt16( data, scriptOffset+2 );
				string langSysTag = "";
				for ( int j = 0; j < langSysCount; j++ )
				{
					langSysTag = Encoding.ASCII.GetString( data, scriptOffset + 4 +6*j, 4 );
					int langSysTableOffset = (int)StreamReader.ReadUInt16( data, scriptOffset + 2 +6*(j+1) ) + scriptOffset;

					int reqIndex = (int)StreamReader.ReadUInt16( data, langSysTableOffset+2 );   // read ReqFeatureIndex
					if ( reqIndex != 0xFFFF )
					{
						featureIndexes.Add( reqIndex );
					}

					//read FeatureIndexCount
					int indexCount = (int)StreamReader.ReadUInt16( data, langSysTableOffset+4 );

					for ( int k = 0; k < indexCount; k++ )
					{
						int index = (int)StreamReader.ReadUInt16( data, langSysTableOffset + 6 +2*k );
						if ( !featureIndexes.Contains( index ) )
							featureIndexes.Add( index );
					}
				}
				scripts.Add( scriptTag, featureIndexes );
			}

			// Feature
			// read FeatureCount
			int featureCount = (int)StreamReader.ReadUInt16( data, featureListOffset );
			featureTags = new string[featureCount];
			featureLookups = new ArrayList();

			for ( int i = 0; i < featureCount; i++ )
			{
				featureTags[i] = Encoding.ASCII.GetString( data, featureListOffset + 2+6*i, 4 ); // read FeatureTag

				ArrayList lookupIndexes = new ArrayList();
				// read the offset to Feature Table
				int featureOffset = (int)StreamReader.ReadUInt16( data, featureListOffset + 6*(i+1) ) + featureListOffset;
				// featureParams
				int featureParams = (int)StreamReader.ReadUInt16( data, featureOffset );
				// LookUpCount
				int lookupCount = (int)StreamReader.ReadUInt16( data, featureOffset+2 );
				for ( int j = 0; j < lookupCount; j++ )
				{
					// read LookupListIndex
					int lookupIndex = (int)StreamReader.ReadUInt16( data, featureOffset + 4 +2*j );
					lookupIndexes.Add( lookupIndex );
				}
				featureLookups.Add( lookupIndexes );
			}

			// Lookup
			// read the LookupCount
			int lookupListCount = (int)StreamReader.ReadUInt16( data, lookupListOffset );

			lookupTypes = new int[lookupListCount];
			subtableOffsets = new ArrayList();
			coverages = new ArrayList();

			for ( int i = 0; i < lookupListCount; i++ )
			{
				// read the offset to Lookup Table
				int lookupOffset = lookupListOffset + (int)StreamReader.ReadUInt16( data, lookupListOffset + 2*(i + 1) );
				lookupTypes[i] = (int)StreamReader.ReadUInt16( data, lookupOffset );
				// read LookupFlag
				int lookupFlag = (int)StreamReader.ReadUInt16( data, lookupOffset+2 );

				// read Subtable count
				int subtableCount = (int)StreamReader.ReadUInt16( data, lookupOffset+4 );
				ArrayList offsets = new ArrayList();
				ArrayList coverageList = new ArrayList();

				switch ( lookupTypes[i] )
				{
					case 1 : //Single Substitution Subtable
						for ( int j = 0; j < subtableCount; j++ )
						{
							// offset to Single Substitution Subtable
							int subtableOffset = (int)StreamReader.ReadUInt16( data, lookupOffset+6+2*j )+lookupOffset;
							offsets.Add( subtableOffset );
							// read offset to Coverage Table
							int coverageOffset = (int)StreamReader.ReadUInt16( data, subtableOffset +2 ) + subtableOffset;
							CoverageTable coverage = new CoverageTable( data, coverageOffset );
							coverageList.Add( coverage );
						}
						break;
					case 4 : // Ligature Substitution Subtable
						for ( int j = 0; j < subtableCount; j++ )
						{
							// offset to Ligature Substitution Subtable
							int subtableOffset = (int)StreamReader.ReadUInt16( data, lookupOffset+6+2*j )+lookupOffset;
							offsets.Add( subtableOffset );
							// read offset to Coverage Table
							int coverageOffset = (int)StreamReader.ReadUInt16( data, subtableOffset +2 ) + subtableOffset;
							CoverageTable coverage = new CoverageTable( data, coverageOffset );
							coverageList.Add( coverage );
						}
						break;
					case 5 :
						break;
					case 6 :
						break;
				}
				subtableOffsets.Add( offsets );
				coverages.Add( coverageList );
			}
		}

		/// <summary>
		/// Returns the substitute from the first type 1 lookup that covers glyphId, under a feature
		/// tagged featureTag listed for scriptTag. Returns -1 when scriptTag is empty or unknown,
		/// or no subtable yields a result. Features, lookups and subtables are tried in stored
		/// order, and out-of-range feature or lookup indexes are skipped.
		/// </summary>
		public int GetSubstitution( int glyphId, string scriptTag, string featureTag )
		{
			if ( scriptTag.Length == 0 || !scripts.ContainsKey( scriptTag ) )
				return -1;

			ArrayList features = (ArrayList)scripts[scriptTag];

			for ( int i = 0; i < features.Count; i++ )
			{
				int featureIndex = (int)features[i];
				if ( featureIndex < 0 || featureIndex >= featureTags.Length )
					continue;
				if ( featureTags[featureIndex] != featureTag )
					continue;
				//		*******
				//		*LOOKUP*
				//		*******

				ArrayList lookups = (ArrayList)featureLookups[featureIndex];
				for ( int j = 0; j < lookups.Count; j++ )
				{
					int lookupIndex = (int)lookups[j];
					if ( lookupIndex < 0 || lookupIndex >= lookupTypes.Length )
						continue;
					// Only single substitution lookups answer here; other lookup types under the
					// same feature are passed over.
					if ( lookupTypes[lookupIndex] != 1 )
						continue;
					//		*********
					//		*SUBTABLE*
					//		*********
					ArrayList lookupCoverages = (ArrayList)coverages[lookupIndex];
					for ( int k = 0; k < lookupCoverages.Count; k++ )
					{
						// The coverage index is the glyph's position in this subtable's coverage
						// and selects the substitute in format 2.
						int coverageIndex = ( lookupCoverages[k] as CoverageTable ).LookupCoverageIndex( glyphId );
						if ( coverageIndex != -1 )
						{
							// k indexes both coverages and subtableOffsets for this lookup,
							// because the constructor filled them in the same loop.
							int subtableOffset = (int)( subtableOffsets[lookupIndex] as ArrayList )[k];
							int substFormat = (int)StreamReader.ReadUInt16( data, subtableOffset );
							// subtableOffset: offset of the single substitution Subtable
							// data: Layout Table bytes
							switch ( substFormat )
							{
								// Format 1 adds the signed delta stored at +4; for example, glyph
								// 100 with delta -3 gives 97.
								case 1:
									return glyphId + StreamReader.ReadInt16( data, subtableOffset+4 );
								// Format 2 reads the substitute array that starts at +6, after the
								// format, coverage offset and count; coverage index 2 reads the
								// word at +10.
								case 2:
									return (int)StreamReader.ReadUInt16( data, subtableOffset + 6 +2*coverageIndex );
							}
						}
					}
				}
			}
			// A covered subtable with a format other than 1 or 2 falls through here only after
			// every remaining subtable, lookup and feature has been tried.
			return -1;
		}

		/// <summary>
		/// Returns the ligatures for glyphId from the first covered ligature subtable under a
		/// 'liga' feature of scriptTag. Returns null if scriptTag is empty or unknown, or nothing
		/// covers the glyph. Each entry is an ArrayList holding the ligature glyph followed by the
		/// remaining component glyphs.
		/// </summary>
		public ArrayList GetLigatures( int glyphId, string scriptTag )
		{
			if ( scriptTag.Length == 0 || !scripts.ContainsKey( scriptTag ) )
				return null;

			ArrayList features = (ArrayList)scripts[scriptTag];

			for ( int i = 0; i < features.Count; i++ )
			{
				int featureIndex = (int)features[i];
				if ( featureIndex < 0 || featureIndex >= featureTags.Length )
					continue;
				if ( featureTags[featureIndex] != "liga" )
					continue;
				//		*******
				//		*LOOKUP*
				//		*******

				ArrayList lookups = (ArrayList)featureLookups[featureIndex];
				for ( int j = 0; j < lookups.Count; j++ )
				{
					int lookupIndex = (int)lookups[j];
					if ( lookupIndex < 0 || lookupIndex >= lookupTypes.Length )
						continue;
					// Only ligature substitution lookups are read here.
					if ( lookupTypes[lookupIndex] != 4 )
						continue;
					//		*********
					//		*SUBTABLE*
					//		*********

					ArrayList lookupCoverages = (ArrayList)coverages[lookupIndex];
					for ( int k = 0; k < lookupCoverages.Count; k++ )
					{
						int coverageIndex = ( lookupCoverages[k] as CoverageTable ).LookupCoverageIndex( glyphId );

						if ( coverageIndex != -1 )
						{
							// The ligature subtable holds format, coverage offset and set count,
							// then set offsets from +6 relative to the subtable, indexed by
							// coverage index.
							ArrayList ligatures = new ArrayList();
							int subtableOffset = (int)( subtableOffsets[lookupIndex] as ArrayList )[k];
							// offset begin of the (Ligature substitution) subtable
							int ligatureSetOffset = (int)StreamReader.ReadUInt16( data, subtableOffset + 6 +2*coverageIndex ) + subtableOffset;
							// offset ligatureSetTable
							int ligatureCount = (int)StreamReader.ReadUInt16( data, ligatureSetOffset ); //ligatureCount
							for ( int m = 0; m < ligatureCount; m++ )
							{
								ArrayList ligature = new ArrayList();
								// Each ligature's offset is relative to its set, with one word per
								// ligature after the count.
								int ligatureOffset = (int)StreamReader.ReadUInt16( data, ligatureSetOffset + 2 +2*m ) + ligatureSetOffset;
								ligature.Add( (int)StreamReader.ReadUInt16( data, ligatureOffset ) );
								//ligatureTable
								int componentCount = (int)StreamReader.ReadUInt16( data, ligatureOffset + 2 ); //compCount
								// compCount includes the first component, which is glyphId itself,
								// so only compCount-1 components are stored. For example,
								// compCount 3 reads the words at +4 and +6, giving [ligature, c2,
								// c3]; a count of 0 or 1 yields the ligature glyph alone.
								for ( int c = 0; c < componentCount - 1; c++ )
								{
									ligature.Add( (int)StreamReader.ReadUInt16( data, ligatureOffset + 4 + 2 * c ) );
								}
								ligatures.Add( ligature );
							}
							// Returns after the first covered subtable, so later lookups and
							// features are not consulted.
							return ligatures;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Collects ligatures for glyphId across every script, from every covered ligature subtable
		/// under every 'liga' feature, instead of stopping at the first. A lookup reached through
		/// several scripts or features adds its ligatures again. Their order follows Hashtable key
		/// enumeration, which is not defined.
		/// </summary>
		public ArrayList GetLigatures( int glyphId )
		{
			ArrayList ligatures = null;

			if ( scripts == null )
				return null;

			foreach( string scriptTag in scripts.Keys )
			{
				ArrayList features = (ArrayList)scripts[scriptTag];

				for ( int i = 0; i < features.Count; i++ )
				{
					int featureIndex = (int)features[i];
					if ( featureIndex < 0 || featureIndex >= featureTags.Length )
						continue;
					if ( featureTags[featureIndex] != "liga" )
						continue;
					//		*******
					//		*LOOKUP*
					//		*******

					ArrayList lookups = (ArrayList)featureLookups[featureIndex];
					for ( int j = 0; j < lookups.Count; j++ )
					{
						int lookupIndex = (int)lookups[j];
						if ( lookupIndex < 0 || lookupIndex >= lookupTypes.Length )
							continue;
						if ( lookupTypes[lookupIndex] != 4 )
							continue;
						//		*********
						//		*SUBTABLE*
						//		*********

						ArrayList lookupCoverages = (ArrayList)coverages[lookupIndex];
						for ( int k = 0; k < lookupCoverages.Count; k++ )
						{
							int coverageIndex = ( lookupCoverages[k] as CoverageTable ).LookupCoverageIndex( glyphId );

							if ( coverageIndex != -1 )
							{
								// Created on the first hit, so a null result means no ligature
								// applies or the table was not parsed.
								if ( ligatures == null )
									ligatures = new ArrayList();
								int subtableOffset = (int)( subtableOffsets[lookupIndex] as ArrayList )[k];
								// offset begin of the (Ligature substitution) subtable
								int ligatureSetOffset = (int)StreamReader.ReadUInt16( data, subtableOffset + 6 +2*coverageIndex ) + subtableOffset;
								// offset ligatureSetTable
								int ligatureCount = (int)StreamReader.ReadUInt16( data, ligatureSetOffset ); //ligatureCount
								for ( int m = 0; m < ligatureCount; m++ )
								{
									ArrayList ligature = new ArrayList();
									int ligatureOffset = (int)StreamReader.ReadUInt16( data, ligatureSetOffset + 2 +2*m ) + ligatureSetOffset;
									ligature.Add( (int)StreamReader.ReadUInt16( data, ligatureOffset ) );
									//ligatureTable
									int componentCount = (int)StreamReader.ReadUInt16( data, ligatureOffset + 2 ); //compCount
									for ( int c = 0; c < componentCount - 1; c++ )
									{
										ligature.Add( (int)StreamReader.ReadUInt16( data, ligatureOffset + 4 + 2 * c ) );
									}
									ligatures.Add( ligature );
								}
							}
						}
					}
				}
			}
			return ligatures;
		}
	}
}
