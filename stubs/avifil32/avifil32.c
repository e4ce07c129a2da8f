/*
 * Stand-in for avifil32.dll, the Windows AVI file API, built as libavifil32.so for Mono.
 * It exports only the functions that AviWriter calls, with the parameter types of AviInterop's
 * declarations, and hands the AVI container on to libavformat. It has no codecs: every buffer given
 * to AVIStreamWrite is stored as one uncompressed frame. Handles are small numbers, never pointers.
 * Every function answers 0 for success and non-zero for failure.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <libavformat/avformat.h>

#define MAX_HANDLES 64
#define AVIERR_ERROR 1

typedef struct {              /* AVISTREAMINFOW, as far as it is read */
	uint32_t fccType, fccHandler, dwFlags, dwCaps;
	uint16_t wPriority, wLanguage;
	uint32_t dwScale, dwRate;
} StreamInfo;

typedef struct {              /* BITMAPINFOHEADER */
	uint32_t biSize;
	int32_t biWidth, biHeight;
	uint16_t biPlanes, biBitCount;
	uint32_t biCompression, biSizeImage;
	int32_t biXPelsPerMeter, biYPelsPerMeter;
	uint32_t biClrUsed, biClrImportant;
} BitmapInfoHeader;

typedef struct {
	AVFormatContext *context;
	int headerWritten;
} AviFile;

typedef struct {
	intptr_t file;            /* handle of the file the stream belongs to */
	AVStream *stream;
	AVRational timeBase;      /* dwScale / dwRate */
	int bottomUp;             /* BITMAPINFOHEADER with a positive height */
} AviStream;

static AviFile *files[MAX_HANDLES];
static AviStream *streams[MAX_HANDLES];

static int take_handle(void **table, void *item)
{
	for (int handle = 1; handle < MAX_HANDLES; handle++) {
		if (table[handle] == NULL) {
			table[handle] = item;
			return handle;
		}
	}
	return 0;
}

static AviFile *find_file(intptr_t handle)
{
	return handle > 0 && handle < MAX_HANDLES ? files[handle] : NULL;
}

static AviStream *find_stream(intptr_t handle)
{
	return handle > 0 && handle < MAX_HANDLES ? streams[handle] : NULL;
}

/* UTF-16 (as Mono passes LPWStr) to UTF-8 for libavformat. */
static char *to_utf8(const uint16_t *text)
{
	size_t length = 0;
	while (text[length] != 0)
		length++;
	char *out = malloc(length * 3 + 1), *p = out;
	for (size_t i = 0; i < length; i++) {
		uint32_t c = text[i];
		if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
		if (c < 0x80) {
			*p++ = (char)c;
		} else if (c < 0x800) {
			*p++ = (char)(0xC0 | c >> 6);
			*p++ = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			*p++ = (char)(0xE0 | c >> 12);
			*p++ = (char)(0x80 | (c >> 6 & 0x3F));
			*p++ = (char)(0x80 | (c & 0x3F));
		} else {
			*p++ = (char)(0xF0 | c >> 18);
			*p++ = (char)(0x80 | (c >> 12 & 0x3F));
			*p++ = (char)(0x80 | (c >> 6 & 0x3F));
			*p++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*p = 0;
	return out;
}

void AVIFileInit(void)
{
}

void AVIFileExit(void)
{
}

int AVIFileOpenW(intptr_t *file, const uint16_t *fileName, int mode, int handler)
{
	(void)mode;
	(void)handler;
	char *path = to_utf8(fileName);
	AviFile *aviFile = calloc(1, sizeof(AviFile));
	int failed = avformat_alloc_output_context2(&aviFile->context, NULL, "avi", path) < 0
		|| avio_open(&aviFile->context->pb, path, AVIO_FLAG_WRITE) < 0;
	free(path);
	if (!failed && (*file = take_handle((void **)files, aviFile)) != 0)
		return 0;
	if (aviFile->context != NULL)
		avio_closep(&aviFile->context->pb);
	avformat_free_context(aviFile->context);
	free(aviFile);
	return AVIERR_ERROR;
}

int AVIFileCreateStream(intptr_t file, intptr_t *stream, const StreamInfo *info)
{
	if (find_file(file) == NULL || info->dwRate == 0)
		return AVIERR_ERROR;
	AviStream *aviStream = calloc(1, sizeof(AviStream));
	aviStream->file = file;
	aviStream->timeBase = (AVRational){ info->dwScale ? (int)info->dwScale : 1, (int)info->dwRate };
	aviStream->stream = avformat_new_stream(files[file]->context, NULL);
	if (aviStream->stream == NULL || (*stream = take_handle((void **)streams, aviStream)) == 0) {
		free(aviStream);
		return AVIERR_ERROR;
	}
	aviStream->stream->time_base = aviStream->timeBase;
	return 0;
}

/* No codecs here: the "compressed" stream is a second handle on the same stream. */
int AVIMakeCompressedStream(intptr_t *compressedStream, intptr_t sourceStream, const void *options, int handler)
{
	(void)options;
	(void)handler;
	AviStream *source = find_stream(sourceStream);
	if (source == NULL)
		return AVIERR_ERROR;
	AviStream *copy = malloc(sizeof(AviStream));
	*copy = *source;
	if ((*compressedStream = take_handle((void **)streams, copy)) == 0) {
		free(copy);
		return AVIERR_ERROR;
	}
	return 0;
}

int AVIStreamSetFormat(intptr_t stream, int position, const BitmapInfoHeader *format, int formatSize)
{
	(void)position;
	AviStream *aviStream = find_stream(stream);
	if (aviStream == NULL || formatSize < (int)sizeof(BitmapInfoHeader) || files[aviStream->file]->headerWritten)
		return AVIERR_ERROR;
	AVCodecParameters *parameters = aviStream->stream->codecpar;
	parameters->codec_type = AVMEDIA_TYPE_VIDEO;
	parameters->codec_id = AV_CODEC_ID_RAWVIDEO;
	parameters->codec_tag = 0;
	parameters->width = format->biWidth;
	parameters->height = abs(format->biHeight);
	parameters->bits_per_coded_sample = format->biBitCount;
	parameters->format = format->biBitCount == 32 ? AV_PIX_FMT_BGRA : AV_PIX_FMT_BGR24;
	for (int handle = 1; handle < MAX_HANDLES; handle++)
		if (streams[handle] != NULL && streams[handle]->stream == aviStream->stream)
			streams[handle]->bottomUp = format->biHeight > 0;
	return 0;
}

int AVIStreamWrite(intptr_t stream, int start, int samples, void *buffer, int bufferSize, int flags,
	int samplesWritten, int bytesWritten)
{
	(void)samples;
	(void)flags;
	(void)samplesWritten;
	(void)bytesWritten;
	AviStream *aviStream = find_stream(stream);
	if (aviStream == NULL || buffer == NULL || bufferSize <= 0)
		return AVIERR_ERROR;
	AviFile *file = files[aviStream->file];
	if (!file->headerWritten) {
		if (avformat_write_header(file->context, NULL) < 0)
			return AVIERR_ERROR;
		file->headerWritten = 1;
	}
	uint8_t *frame = buffer;
	if (aviStream->bottomUp) {
		/* libavformat stores uncompressed RGB top-down: turn the caller's bottom-up rows over. */
		int height = aviStream->stream->codecpar->height, stride = bufferSize / height;
		frame = av_malloc(bufferSize);
		for (int row = 0; row < height; row++)
			memcpy(frame + row * stride, (uint8_t *)buffer + (height - 1 - row) * stride, stride);
	}
	AVPacket *packet = av_packet_alloc();
	packet->data = frame;
	packet->size = bufferSize;
	packet->stream_index = aviStream->stream->index;
	packet->pts = packet->dts = av_rescale_q(start, aviStream->timeBase, aviStream->stream->time_base);
	packet->duration = av_rescale_q(1, aviStream->timeBase, aviStream->stream->time_base);
	packet->flags = AV_PKT_FLAG_KEY;
	int result = av_write_frame(file->context, packet);
	av_packet_free(&packet);
	if (frame != buffer)
		av_free(frame);
	return result < 0 ? AVIERR_ERROR : 0;
}

int AVIStreamRelease(intptr_t stream)
{
	AviStream *aviStream = find_stream(stream);
	if (aviStream == NULL)
		return AVIERR_ERROR;
	free(aviStream);
	streams[stream] = NULL;
	return 0;
}

int AVIFileRelease(intptr_t file)
{
	AviFile *aviFile = find_file(file);
	if (aviFile == NULL)
		return AVIERR_ERROR;
	if (aviFile->headerWritten)
		av_write_trailer(aviFile->context);
	avio_closep(&aviFile->context->pb);
	avformat_free_context(aviFile->context);
	free(aviFile);
	files[file] = NULL;
	return 0;
}
