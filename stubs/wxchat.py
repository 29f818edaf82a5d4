#!/usr/bin/python3
# Tester's command for the chat helper stand-in (stubs/server.py, WX_PORT): plays a WeChat user
# by posting one incoming message, then prints what the robot sends back.
#   python3 stubs/wxchat.py --from wxid_zhangsan "帮助"
#   python3 stubs/wxchat.py --room 1234567@chatroom --from wxid_zhangsan "签到"
#   python3 stubs/wxchat.py --type 10000 --room 1234567@chatroom --from 1234567@chatroom '"张三"邀请"小明"加入了群聊'
#   python3 stubs/wxchat.py --type 37 --from wxid_new --source wxid_zhangsan "新朋友"   (friend request; text = nickname)
#   python3 stubs/wxchat.py --sent          (everything the robot has sent)
import argparse
import json
import os
import sys
import time
import urllib.request
from xml.sax.saxutils import quoteattr

BASE = 'http://127.0.0.1:%s/' % os.environ.get('WX_PORT', '18889')
OPENER = urllib.request.build_opener(urllib.request.ProxyHandler({}))  # never through a proxy


def call(path, body=None):
    data = json.dumps(body, ensure_ascii=False).encode('utf-8') if body is not None else None
    req = urllib.request.Request(BASE + path, data=data, headers={'Content-Type': 'application/json; charset=utf-8'})
    with OPENER.open(req, timeout=30) as res:
        return json.loads(res.read().decode('utf-8'))


def show(entry):
    if entry.get('kind') == 'url':
        print('[%d] -> %s: [card] %s | %s | %s' % (entry['n'], entry['to'], entry['title'], entry['desc'], entry['url']))
    else:
        print('[%d] -> %s: %s' % (entry['n'], entry['to'], entry['text']))
    sys.stdout.flush()


def main():
    parser = argparse.ArgumentParser(description='post a message to the chat helper stand-in and print the replies')
    parser.add_argument('--from', dest='sender', help='sender wxid ("fmessage" for type 37 by default)')
    parser.add_argument('--room', default='', help='room ID (e.g. 1234567@chatroom) for a group message')
    parser.add_argument('--type', type=int, default=1, help='1 text, 37 friend request, 10000 system message')
    parser.add_argument('--source', default='', help='type 37: wxid of the friend who shared the card (inviter)')
    parser.add_argument('--wait', type=float, default=8, help='seconds to collect replies (default 8)')
    parser.add_argument('--sent', action='store_true', help='print everything sent so far and exit')
    parser.add_argument('text', nargs='?', default='')
    args = parser.parse_args()
    if args.sent:
        for entry in call('sent?since=0')['sent']:
            show(entry)
        return 0
    sender, src = args.sender, args.text
    if args.type == 37 and not src.lstrip().startswith('<'):
        # build the friend request XML from --from (new friend) and the text (nickname)
        src = '<msg fromusername=%s encryptusername=%s fromnickname=%s alias="" ticket="v2_stub" ' \
              'bigheadimgurl="" sourceusername=%s sourcenickname="" scene="14" />' % (
                  quoteattr(sender or ''), quoteattr('v1_' + (sender or '')), quoteattr(src), quoteattr(args.source))
        sender = 'fmessage'
    if not sender:
        parser.error('--from is needed')
    mark = call('sent?since=%d' % (1 << 62))['next']
    ret = call('post', {'type': args.type, 'sender': sender, 'roomchat': args.room, 'src': src})
    if not ret.get('ok'):
        print('post refused: %s' % ret.get('error'), file=sys.stderr)
        return 1
    end = time.time() + args.wait
    while time.time() < end:
        got = call('sent?since=%d' % mark)
        for entry in got['sent']:
            show(entry)
        mark = got['next']
        time.sleep(0.3)
    return 0


if __name__ == '__main__':
    sys.exit(main())
