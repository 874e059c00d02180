/*
 * Feeds hand-built sections to the transport table parsers through HandleSection, then reads
 * parser fields by offset or asks ContainsPid. A PMT parser is a 4056-byte block whose int at 12
 * points to a 2004-byte list: 500 slots for heap block pointers and a count in slot 500. Tests
 * chain calls on one parser, so each result depends on the sections before it.
 */
using Xunit;

public unsafe class TransportTableTests
{
	static PmtParser* NewPmtParser()
	{
		byte* parser = (byte*)Module1.AllocateMemory(4056);
		*(int*)(parser + 12) = (int)Module1.AllocateMemory(2004);
		return (PmtParser*)parser;
	}

	static byte* Section(int id, int version, bool current, int number, params int[] pids)
	{
		// The section is 12 header bytes, 5 bytes per stream entry and 4 trailing bytes left zero;
		// the length field counts everything after byte 2, hence length - 3.
		int length = 16 + 5 * pids.Length;
		byte* s = (byte*)Module1.AllocateMemory((uint)length);
		s[1] = (byte)(0xB0 | (length - 3) >> 8);
		s[2] = (byte)(length - 3);
		s[3] = (byte)(id >> 8);
		s[4] = (byte)id;
		// 0xC0 fills the reserved bits, and the version sits just above the current flag in bit 0.
		s[5] = (byte)(0xC0 | version << 1 | (current ? 1 : 0));
		s[6] = (byte)number;
		s[10] = 0xF0;
		for (int i = 0; i < pids.Length; i++)
		{
			byte* stream = s + 12 + 5 * i;
			stream[0] = 0x1B;
			// Each entry holds a type byte, a 13-bit PID under three set reserved bits, and 0xF0
			// with a zero info length.
			stream[1] = (byte)(0xE0 | pids[i] >> 8);
			stream[2] = (byte)pids[i];
			stream[3] = 0xF0;
		}
		return s;
	}

	static int Pmt(PmtParser* parser, int program, int version, bool current, int number, params int[] pids)
	{
		return Module1.HandleSection(parser, Section(program, version, current, number, pids), 16 + 5 * pids.Length);
	}

	[Fact]
	public void PmtSectionsAreTakenIn()
	{
		PmtParser* parser = NewPmtParser();
		Assert.Equal(1, Pmt(parser, 5, 3, true, 0, 0x100, 0x101));
		Assert.Equal(1, Pmt(parser, 5, 3, true, 1, 0x102, 0x103));
		byte* p = (byte*)parser;
		// The expected ints are program 5 and version 3, then 2, 0 and 1, which match the two
		// section numbers taken in.
		Assert.Equal(new[] { 5, 3, 2, 0, 1 }, new[] { *(int*)p, *(int*)(p + 4), *(int*)(p + 48), *(int*)(p + 52), *(int*)(p + 56) });
		Assert.Equal(1, Module1.ContainsPid(parser, 0x101));
		Assert.Equal(1, Module1.ContainsPid(parser, 0x103));
		Assert.Equal(0, Module1.ContainsPid(parser, 0x104));
	}

	// Not current: ignored; seen: not reparsed; new version: refreshed and reparsed; new program: reset first.
	[Fact]
	public void PmtSectionRulesDecideWhatIsParsed()
	{
		PmtParser* parser = NewPmtParser();
		Pmt(parser, 5, 3, true, 0, 0x100);
		Assert.Equal(0, Pmt(parser, 5, 4, false, 0, 0x200));
		// This returns 1 although the seen section is not reparsed, so only ContainsPid shows that
		// the list is unchanged.
		Assert.Equal(1, Pmt(parser, 5, 3, true, 0, 0x200));
		Assert.Equal(0, Module1.ContainsPid(parser, 0x200));
		Assert.Equal(3, *(int*)((byte*)parser + 4));

		Assert.Equal(1, Pmt(parser, 5, 4, true, 0, 0x200));
		Assert.Equal(4, *(int*)((byte*)parser + 4));
		Assert.Equal(0, Module1.ContainsPid(parser, 0x100));
		Assert.Equal(1, Module1.ContainsPid(parser, 0x200));

		Assert.Equal(1, Pmt(parser, 6, 4, true, 0, 0x300));
		Assert.Equal(6, *(int*)parser);
		Assert.Equal(0, Module1.ContainsPid(parser, 0x200));
		Assert.Equal(1, Module1.ContainsPid(parser, 0x300));
	}

	// The refresh frees the list's heap blocks and leaves it empty, so a second refresh succeeds too.
	[Fact]
	public void PmtRefreshEmptiesTheBlockList()
	{
		PmtParser* parser = NewPmtParser();
		int* list = *(int**)((byte*)parser + 12);
		list[0] = (int)Module1.AllocateMemory(8);
		list[1] = (int)Module1.AllocateMemory(8);
		// Slot 500 is the count covering the two 8-byte blocks in slots 0 and 1.
		list[500] = 2;
		Assert.Equal(1, Module1.Refresh(parser));
		Assert.Equal(1, Module1.Refresh(parser));
		Pmt(parser, 5, 3, true, 0, 0x100);
		Assert.Equal(1, Pmt(parser, 5, 4, true, 0, 0x200));
		Assert.Equal(1, Module1.ContainsPid(parser, 0x200));
	}

	// A short length makes a parse fail (0), so 1 shows the section was not parsed.
	[Fact]
	public void PatSectionIsParsedForUnknownIdOrNewVersion()
	{
		PatParser* parser = (PatParser*)Module1.AllocateMemory(256);
		int* p = (int*)parser;
		Assert.Equal(1, Module1.HandleSection(parser, Section(1, 2, true, 0), 16));
		Assert.Equal(new[] { 1, 1, 2 }, new[] { p[2], p[3], p[4] });
		Assert.Equal(1, Module1.HandleSection(parser, Section(1, 2, true, 0), 6));
		// Version 3 is new, so the 6-byte section is parsed and the parse fails.
		Assert.Equal(0, Module1.HandleSection(parser, Section(1, 3, true, 0), 6));
		Assert.Equal(1, Module1.HandleSection(parser, Section(1, 3, true, 0), 16));
		Assert.Equal(new[] { 1, 1, 3 }, new[] { p[2], p[3], p[4] });
		Assert.Equal(0, Module1.HandleSection(parser, Section(1, 4, true, 0), 10));
		// The failed parse leaves the stored version at 3.
		Assert.Equal(3, p[4]);
		Assert.Equal(1, Module1.HandleSection(parser, Section(1, 4, true, 0), 16));
		Assert.Equal(4, p[4]);
	}

	[Fact]
	public void TablesAreCopiedWithTheirEntries()
	{
		int* source = (int*)Module1.AllocateMemory(128), target = (int*)Module1.AllocateMemory(128);
		for (int i = 0; i < 32; i++)
		{
			source[i] = 100 + i;
		}
		source[11] = 2;
		Assert.Equal(1, Module1.Copy((ProgramTable*)target, (ProgramTable*)source));
		foreach (int i in new[] { 0, 6, 10, 11, 12, 15 })
		{
			Assert.Equal(source[i], target[i]);
		}
		// Source int 16 holds 116, so the zero shows the copy stops before it, bounded by the 2 in
		// int 11; a fresh target follows so leftovers cannot mask the next copy.
		Assert.Equal(0, target[16]);

		target = (int*)Module1.AllocateMemory(128);
		source[13] = 2;
		Assert.Equal(1, Module1.Copy((StreamTable*)target, (StreamTable*)source));
		foreach (int i in new[] { 0, 6, 10, 12, 13, 14, 19 })
		{
			Assert.Equal(source[i], target[i]);
		}
		// For a stream table the 2 sits in int 13, and the copy reaches int 19 but not int 20.
		Assert.Equal(0, target[20]);
	}
}
