/*
 * Stand-in for the CAN card's driver (canapi.dll). There is no card here: this plain
 * library lets the test panel run. It acts as one controller on a loopback bus, so a
 * written frame waits in the receive queue until it is read. Built into libcanapi.so,
 * which Mono loads for DllImport("canapi.dll").
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define ERR_OK           0x0000
#define ERR_BUSOFF       0x0010
#define ERR_QRCVEMPTY    0x0020
#define ERR_QXMTFULL     0x0080
#define ERR_NOVXD        0x0200
#define ERR_ILLPARAMTYPE 0x4000
#define ERR_ILLPARAMVAL  0x8000

#define PARAM_ACCCODE     0x01
#define PARAM_LISTENONLY  0x03
#define PARAM_DUALFILTER  0x04
#define PARAM_ONRCV_EVENT 0x06
#define PARAM_USE_TICK    0x07

#define QUEUE_SIZE 16

typedef struct
{
	uint32_t ID;
	uint16_t MsgType;
	uint16_t Len;
	uint64_t Data;
} TCANMsg;

static int device_open;
static int on_bus;
static char device_name[128];
static TCANMsg queue[QUEUE_SIZE];
static int queued;
static uint32_t params[PARAM_USE_TICK + 1];
static char event_name[128];

/* ERR_OK when the device is open and the controller on the bus. */
static uint32_t bus_state(void)
{
	if(!device_open)
		return ERR_NOVXD;
	return on_bus ? ERR_OK : ERR_BUSOFF;
}

uint32_t CAN_OpenDevice(const char *name)
{
	snprintf(device_name, sizeof(device_name), "%s", name);
	device_open = 1;
	return ERR_OK;
}

uint32_t CAN_CloseDevice(void)
{
	if(!device_open)
		return ERR_NOVXD;
	device_open = 0;
	on_bus = 0;
	return ERR_OK;
}

uint32_t CAN_Init(uint16_t btr0btr1)
{
	if(!device_open)
		return ERR_NOVXD;
	on_bus = 1;
	queued = 0;
	return ERR_OK;
}

uint32_t CAN_Close(void)
{
	if(!device_open)
		return ERR_NOVXD;
	on_bus = 0;
	return ERR_OK;
}

uint32_t CAN_Status(void)
{
	uint32_t err = bus_state();

	if(err == ERR_OK && queued == 0)
		return ERR_QRCVEMPTY;
	return err;
}

uint32_t CAN_Write(const TCANMsg *msg)
{
	uint32_t err = bus_state();

	if(err != ERR_OK)
		return err;
	if(queued == QUEUE_SIZE)
		return ERR_QXMTFULL;
	queue[queued++] = *msg;
	return ERR_OK;
}

uint32_t CAN_Read(TCANMsg *msg)
{
	uint32_t err = bus_state();

	if(err != ERR_OK)
		return err;
	if(queued == 0)
		return ERR_QRCVEMPTY;
	*msg = queue[0];
	memmove(queue, queue + 1, --queued * sizeof(TCANMsg));
	return ERR_OK;
}

uint32_t CAN_VersionInfo(char *text)
{
	if(!device_open)
		return ERR_NOVXD;
	sprintf(text, "canapi stand-in, device %s", device_name);
	return ERR_OK;
}

uint32_t CAN_SetParam(uint32_t param, const void *value, uint32_t size)
{
	if(!device_open)
		return ERR_NOVXD;
	if(param < PARAM_ACCCODE || param > PARAM_USE_TICK)
		return ERR_ILLPARAMTYPE;
	if(param == PARAM_ONRCV_EVENT)
	{
		/* The RcvEvent name, of size characters; a number has size 0. */
		if(size == 0)
			return ERR_ILLPARAMVAL;
		if(size >= sizeof(event_name))
			size = sizeof(event_name) - 1;
		memcpy(event_name, value, size);
		event_name[size] = '\0';
		return ERR_OK;
	}

	uint32_t val = *(const uint32_t *)value;

	if((param == PARAM_LISTENONLY || param == PARAM_DUALFILTER) && val > 1)
		return ERR_ILLPARAMVAL;
	params[param] = val;
	return ERR_OK;
}

uint32_t CAN_GetParam(uint32_t param, uint32_t *value, uint32_t size)
{
	if(!device_open)
		return ERR_NOVXD;
	if(param < PARAM_ACCCODE || param > PARAM_USE_TICK)
		return ERR_ILLPARAMTYPE;
	*value = params[param];
	return ERR_OK;
}
