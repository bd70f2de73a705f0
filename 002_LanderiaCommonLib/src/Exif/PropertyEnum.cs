/*
 * Declares the Exif enumerations for image-metadata tag values, each with the underlying type its
 * values need: byte, ushort, or int for IFD. Flash is marked [Flags], so its bits combine; all the
 * others name single values.
 */
using System;

namespace Landeria.CommonLib.Exif {
	// Exif IFD
	public enum IFD
		:int {
		/// <summary>
		/// Unknown is 0, so it is also default(IFD).
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// These members are 100000 apart and exceed the ushort range, which is why IFD is based on
		/// int.
		/// </summary>
		Zeroth = 100000,
		EXIF = 200000,
		GPS = 300000,
		Interop = 400000,
		First = 500000,
		MakerNote = 600000,
	}

	// Exif FileSource
	public enum FileSource
		:byte {
		DSC = 3,
	};

	// Exif SceneType
	public enum SceneType
		:byte {
		DirectlyPhotographedImage = 1,
	};

	// Exif Compression
	public enum Compression
		:ushort {
		Uncompressed = 1,
		JPEGCompression = 6,
	};

	// Exif PhotometricInterpretation
	public enum PhotometricInterpretation
		:ushort {
		RGB = 2,
		YCbCr = 6,
	};

	// Exif Orientation
	public enum Orientation
		:ushort {
		Normal = 1,
		MirroredVertically = 2,
		Rotated180 = 3,
		MirroredHorizontally = 4,
		RotatedLeftAndMirroredVertically = 5,
		RotatedRight = 6,
		RotatedLeft = 7,
		RotatedRightAndMirroredVertically = 8,
	};

	// Exif PlanarConfiguration
	public enum PlanarConfiguration
		:ushort {
		ChunkyFormat = 1,
		PlanarFormat = 2,
	};

	// Exif ResolutionUnit
	public enum ResolutionUnit
		:ushort {
		Inches = 2,
		Centimeters = 3,
	};

	// Exif ExposureProgram
	public enum ExposureProgram
		:ushort {
		/// <summary>
		/// NotDefined is 0 and therefore the default of the enum.
		/// </summary>
		NotDefined = 0,
		Manual = 1,
		Normal = 2,
		AperturePriority = 3,
		ShutterPriority = 4,
		Creative = 5,
		Action = 6,
		Portrait = 7,
		Landscape = 8,
	};

	// Exif MeteringMode
	public enum MeteringMode
		:ushort {
		Unknown = 0,
		Average = 1,
		CenterWeightedAverage = 2,
		Spot = 3,
		MultiSpot = 4,
		Pattern = 5,
		Partial = 6,
		/// <summary>
		/// Other jumps to 255, so values 7 to 254 have no name and print as plain numbers.
		/// </summary>
		Other = 255,
	};

	// Exif LightSource
	public enum LightSource
		:ushort {
		Unknown = 0,
		Daylight = 1,
		Fluorescent = 2,
		Tungsten = 3,
		Flash = 4,
		FineWeather = 9,
		CloudyWeather = 10,
		Shade = 11,
		DaylightFluorescent = 12,
		DayWhiteFluorescent = 13,
		CoolWhiteFluorescent = 14,
		WhiteFluorescent = 15,
		StandardLightA = 17,
		StandardLightB = 18,
		StandardLightC = 19,
		D55 = 20,
		D65 = 21,
		D75 = 22,
		D50 = 23,
		ISOStudioTungsten = 24,
		/// <summary>
		/// Gaps such as 5 to 8 and 16 have no member. Casting them still works, but Enum.IsDefined
		/// returns false.
		/// </summary>
		OtherLightSource = 255,
	};

	// Exif Flash
	[Flags]
	public enum Flash
		:ushort {
		/// <summary>
		/// FlashDidNotFire is 0, so HasFlag(FlashDidNotFire) is true for every value; test it by
		/// comparing the whole value with 0.
		/// </summary>
		FlashDidNotFire = 0x0000,
		StrobeReturnLightNotDetected = 0x0004,
		/// <summary>
		/// 0x0002 and 0x0004 are separate bits, so a value may hold either, both or neither.
		/// </summary>
		StrobeReturnLightDetected = 0x0002,
		FlashFired = 0x0001,
		CompulsoryFlashMode = 0x0008,
		AutoMode = 0x0010,
		NoFlashFunction = 0x0020,
		RedEyeReductionMode = 0x0040,
	};

	// Exif ColorSpace
	public enum ColorSpace
		:ushort {
		sRGB = 1,
		/// <summary>
		/// Uncalibrated uses 0xFFFF, the largest ushort value.
		/// </summary>
		Uncalibrated = 0xFFFF,
	};

	// Exif GPS Altitude Reference
	public enum GPSAltitudeRef
		:byte {
		AboveSeaLevel = 0,
		BelowSeaLevel = 1,
	}

	// Exif GPS Differential
	public enum GPSDifferential
		:ushort {
		MeasurementWithoutDifferentialCorrection = 0,
		DifferentialCorrectionApplied = 1,
	}

	// Exif GPS Direction Reference
	public enum GPSDirectionRef
		: byte {
		/// <summary>
		/// The GPS reference enums are byte-based, so one byte of tag data casts straight to them.
		/// </summary>
		TrueDirection = 0x54,
		MagneticDirection = 0x4D,
	}

	// Exif GPS Distance Reference
	public enum GPSDistanceRef
		: byte {
		Kilometers = 0x4B,
		Miles = 0x4D,
		Knots = 0x4E,
	}

	// Exif GPS Latitude Reference
	public enum GPSLatitudeRef
		:byte {
		North = 0x4E,
		South = 0x53,
	}

	// Exif GPS Longitude Reference
	public enum GPSLongitudeRef
		:byte {
		West = 0x57,
		East = 0x45,
	}

	// Exif GPS Measure Mode
	public enum GPSMeasureMode
		:byte {
		TwoDimensional = 0x32,
		ThreeDimensional = 0x33,
	}

	// Exif GPS Speed Reference
	public enum GPSSpeedRef
		:byte {
		KilometersPerHour = 0x4B,
		MilesPerHour = 0x4D,
		Knots = 0x4E,
	}

	// Exif GPS Measure 
	public enum GPSStatus
		:byte {
		MeasurementInProgress = 0x41,
		MeasurementInteroperability = 0x56,
	}

	// Exif Gain Control
	public enum GainControl
		:ushort {
		/// <summary>
		/// None is 0 and therefore the default GainControl.
		/// </summary>
		None = 0,
		LowGainUp = 1,
		HighGainUp = 2,
		LowGainDown = 3,
		HighGainDown = 4,
	}

	// Exif Contrast
	public enum Contrast
		:ushort {
		Normal = 0,
		Soft = 1,
		Hard = 2,
	}

	// Exif Saturation
	public enum Saturation
		:ushort {
		Normal = 0,
		Low = 1,
		High = 2,
	}

	// Exif Sharpness
	public enum Sharpness
		:ushort {
		Normal = 0,
		Soft = 1,
		Hard = 2,
	}


	// Exif SceneCaptureType
	public enum SceneCaptureType
		:ushort {
		Standard = 0,
		Landscape = 1,
		Portrait = 2,
		NightScene = 3,
	}

	// Exif CustomRendered
	public enum CustomRendered
		:ushort {
		NormalProcess = 0,
		CustomProcess = 1,
	}

	// Exif ExposureMode
	public enum ExposureMode
		:ushort {
		Auto = 0,
		Manual = 1,
		AutoBracket = 2,
	}

}
